/*
 * Builds the data for the artifact destroy popup. It looks up the owned artifact by ID, records
 * its metadata key and the given gem cost, and works out the ancient-coin payback from the
 * artifact's upgrade history.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;

public class DialogDataArtifactDestroyPopUp : DialogData
{
    public int ID;
    public int MetaDataID;
    public int Cost;
    public double Reward;

    public DialogDataArtifactDestroyPopUp(int id, int cost) : base(DialogType.ArtifactDestroyPopUp)
    {
        ID = id;
        MetaDataID = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(ID).Metadata.Key;
        Cost = cost;
        PlayerData.ArtifactData artifactData = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetArtifact(ID);
        CSVData.ArtifactData originData = artifactData.Metadata.Value;
        double totalReinforceCost = 0;
        // Adds up the floored cost of every upgrade reached so far. With a base cost of 100, a
        // rate of 1.5 and level 3, that is 100 + 150 + 225 = 475. A factor of 0.5 then gives
        // floor(237.5) = 237, and level 0 gives 0.
        for (int i = 0; i < artifactData.CurrentLevel; i++)
        {
            totalReinforceCost += Math.Floor(originData.Cost * Math.Pow(originData.UpgradeCostIncreaseRate, i));
        }
        float destroyFactor = Singleton.Normal<CSVData>.Instance.GetConstantValue<float>("artifact_destroy_payback_ancient_coin");
        Reward = Math.Floor(totalReinforceCost * destroyFactor);
    }
}
