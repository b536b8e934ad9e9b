/*
 * Builds one GuildArtifactContext per key in the CSV artifact table when the tab is created, so
 * the tab lists every defined artifact, owned or not.
 */
using static CSVData;
using Slash.Unity.DataBind.Core.Data;

namespace Ignite.DataBind.Data
{
    public class GuildArtifactTabContext : Context
    {
        private Collection<GuildArtifactContext> artifacts = new Collection<GuildArtifactContext>();
        public Collection<GuildArtifactContext> Artifacts
        {
            get { return artifacts; }
        }

        public GuildArtifactTabContext()
        {
            Artifacts.Clear();
            foreach (var iter in Singleton.Normal<CSVData>.Instance.GuildArtifactDatas)
            {
                Artifacts.Add(new GuildArtifactContext(iter.Key));
            }
        }
    }
}
