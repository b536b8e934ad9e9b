/*
 * Shared guild member fields: user id, nickname, accrued rune stone and lead hero. They are filled
 * either from JSON or directly through a protected constructor that is used for conversions
 * between member kinds. GuildJoininMemberData is a join applicant and adds nothing to the base.
 * ChangeLeadHero replaces the lead hero with one built from the player's hirable hero data.
 */
using Ignite.DataBind;
using Ignite.DataBind.Data;

using static CSVData;

using Boomlagoon.JSON;

public class GuildJoininMemberData : GuildMemberDataBase
{
    public GuildJoininMemberData(JSONObject json)
    : base(json)
    {
    }
}

public abstract class GuildMemberDataBase
{
    public GuildMemberDataBase(JSONObject json)
    {
        this.UserId = (int)json.GetNumber("user_id");
        this.NickName = json.GetString("nickname");
        this.AccrueRuneStone = json.GetNumber("accrue_rune_stone");
        this.LeadHero = new LeadHeroData(json.GetObject("lead_hero"));
    }
    
    /// <summary>
    /// This field-by-field constructor lets a signup member be built from an applicant's existing
    /// values without any JSON.
    /// </summary>
    protected GuildMemberDataBase(int userId, string nickName, double accrueRuneStone, LeadHeroData leadHero)
    {
        this.UserId = userId;
        this.NickName = nickName;
        this.AccrueRuneStone = accrueRuneStone;
        this.LeadHero = leadHero;
    }

    public int UserId { get; private set; }
    public string NickName { get; private set; }
    public double AccrueRuneStone { get; private set; }
    public LeadHeroData LeadHero { get; private set; }

	public void ChangeLeadHero(int heroId)
	{
        // Looks up the hero by id among the player's hirable heroes and stores a new LeadHeroData
        // with that hero's table id and current enchant level.
        HirableHeroData hero = Singleton.MonoBehaviour<MainGameManager>.Instance.PlayerData.GetHirableCharacterDataByID(heroId);
        this.LeadHero = new LeadHeroData(hero.TableData.tableId, hero.EnchantLevel);
    }
}
