/*
 * Fires one pooled projectile at each living target of a skill: it loads the projectile prefab
 * once per call, then hands each projectile the data, caster, its target and the hit result.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Fires the projectiles of the skills: one from the pool (FreePoolManager) at each target.</summary>
public class ProjectileManager : Singleton.Normal<ProjectileManager>
{
	private const string ProjectilePrefabPath = "projectiles/projectile";

	public void SpawnProjectile(CSVData.ProjectileData data, CharacterBase caster, List<CharacterBase> targets, SkillHitresultUnit unit)
	{
		if (data == null || caster == null || targets == null)
		{
			return;
		}

		GameObject prefab = Singleton.Normal<ResourceManager>.Instance.LoadPrefab(ProjectilePrefabPath);
		for (int i = 0; i < targets.Count; ++i)
		{
			// Null or dead targets are skipped, so a list holding only dead targets fires nothing.
			if (targets[i] == null || targets[i].GetCharacterIsDead())
			{
				continue;
			}

			Projectile projectile = FreePoolManager.instance.ReuseByPrefab<Projectile>(prefab);
			projectile.Initalize(data, caster, targets[i], unit);
		}
	}
}
