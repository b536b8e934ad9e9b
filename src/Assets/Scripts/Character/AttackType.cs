// Short names for a character's attack type. Callers compare them with CharacterTableData.AttackType,
// so each is a CharacterTableData.ATTACK_TYPE value.
public static class AttackType
{
	public const CharacterTableData.ATTACK_TYPE NONE = CharacterTableData.ATTACK_TYPE.NONE;
	public const CharacterTableData.ATTACK_TYPE Magic = CharacterTableData.ATTACK_TYPE.MAGICAL;
}
