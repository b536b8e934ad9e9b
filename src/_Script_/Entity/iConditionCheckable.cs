using UnityEngine;

/// <summary>What a cast condition asks of the one that casts (a character, or a projectile flying for one).</summary>
public interface iConditionCheckable
{
	Vector3 GetPosition();

	/// <summary>Half the size along the ground: distances are measured edge to edge.</summary>
	float GetHalvedSize();

	float GetFacingDir();

	CharacterBase.PartyTag GetTeam();

	/// <summary>The character behind it (the character itself).</summary>
	CharacterBase GetRealOwner();
}
