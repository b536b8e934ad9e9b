/*
 * Animates a character's HP bar and places the floating damage, heal, immunity and evasion text
 * around it. The bar is a SpriteRenderer whose width eases toward HP × full width through one
 * restartable coroutine, and it hides itself when it reaches zero. Each text spawn takes an offset
 * that climbs and shifts sideways with repeated hits; Update resets the stack after a quiet delay.
 */
using System;
using System.Collections;

using Sheet.Common;
using UnityEngine;

public class CharacterHpBarContorl : MonoBehaviour
{
    private GameObject _obj;
    public float widthWhenFull;
    public Transform _foreImageTransfrom;
    public SpriteRenderer _renderer;
    private const float HP_ANI_TIME = 0.5f;
    private float _hozDiff;
    private float _count;
    private float lastUpdatedTime;

    private UniqueCoroutine HpLerpUniqueSequence = new UniqueCoroutine();
    /// <summary>
    /// Each frame lerps from the current width rather than the start width, so the bar eases out; a
    /// target at or below zero skips the animation, snaps to zero and deactivates the bar.
    /// </summary>
    IEnumerator HpLerpSequence(float to, float aniTime)
    {
        Vector2 valueCache = this._renderer.size;
        if (to <= 0)
            aniTime = 0;

        float remainTime = 0f;
        while (remainTime < aniTime)
        {
            valueCache.x = Mathf.Lerp(valueCache.x, to, remainTime / aniTime);

            if(valueCache.x <= 0)
                break;

            this._renderer.size = valueCache;
            yield return null;
            remainTime += Time.deltaTime;
        }
        valueCache.x = to;
        this._renderer.size = valueCache;

        if (valueCache.x <= 0)
            this.gameObject.SetActive(false);

    }

    void Reset()
    {
        this._foreImageTransfrom = this.transform.Find("fore_image");         

        this._renderer = this._foreImageTransfrom.GetComponent<SpriteRenderer>();
        // Full width is taken from the prefab's sprite size.
        this.widthWhenFull = this._renderer.size.x;
    }
    void Awake()
    {
        _obj = gameObject;
    }

    /// <summary>스테이터스바 활성화</summary>
    public void Initialize()
    {
        // Reactivates a bar hidden at zero HP and restores full width.
        this.gameObject.SetActive(true);
        if (!gameObject.activeInHierarchy) gameObject.SetActive(true);

        this._renderer.size = this._renderer.size.WithX(this.widthWhenFull);

    }

    /// <summary>캐릭터 체력 갱신</summary>
    public void OnHpPctChanged(float scalePct)
    {
        // Coroutines cannot start on an inactive object, so updates are skipped while the bar is
        // hidden; 0.4 of width 2 eases to 0.8.
        if (_obj.activeInHierarchy)
            StartCoroutine(HpLerpUniqueSequence.Reapply(this, HpLerpSequence(scalePct * this.widthWhenFull, HP_ANI_TIME)));
    }


    private Vector3 damagePosAdjust
    {
        get
        {
            // Each call raises the offset by one unit and moves it further along a random sideways
            // slope; past the max height the stack restarts with a new slope.
            float vertDiff = ConstantValue.NormalDamageFontDiffUnitY * this._count;
            if (vertDiff > ConstantValue.NormalDamageFontDiffMaxY)
            {
                this._count = 0;
                this._hozDiff = UnityEngine.Random.Range(-ConstantValue.NormalDamageFontDiffX, ConstantValue.NormalDamageFontDiffX);
            }

            // The timestamp lets Update restart the stack once hits pause longer than the reset
            // delay.
            this.lastUpdatedTime = Time.realtimeSinceStartup;

            return new Vector3(this._hozDiff * this._count++, vertDiff);
        }
    }

    private void Update()
    {
        if (Time.realtimeSinceStartup > this.lastUpdatedTime + ConstantValue.NormalDamageFontDiffYResetDelay)
            this._count = 0;
    }

    internal void DisplayValue(HitDataBase.APPLY_TYPE dType, Vector3 pos, double damage, bool isCritical)
    {
        DamageFontGenerator fontMaker = Singleton.MonoBehaviour<BattleManager>.Instance.DamageFontMaker;
        switch (dType)
        {
            case HitDataBase.APPLY_TYPE.PHYSICS:
            case HitDataBase.APPLY_TYPE.MAGIC:
                if (isCritical)
                    fontMaker.SpawnDamageFont((damage).ToBigNum(), Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.CRITICAL);
                else
                    fontMaker.SpawnDamageFont((damage).ToBigNum(), Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.NORMAL);
                break;
            case HitDataBase.APPLY_TYPE.HEAL:
                // Heals come in negative from the damage path and are flipped back for display.
                damage *= -1; //데미지를 음수로 만듬
                fontMaker.SpawnDamageFont((damage).ToBigNum(), Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.HEAL);
                break;
        }
    }

    internal void DisplayImmuned(HitDataBase.APPLY_TYPE dType, Vector3 pos)
    {
        DamageFontGenerator fontMaker = Singleton.MonoBehaviour<BattleManager>.Instance.DamageFontMaker;
        switch (dType)
        {
            // Only physics and magic immunity have a label; other types show nothing.
            case HitDataBase.APPLY_TYPE.PHYSICS:
                fontMaker.SpawnDamageFont("IMMUNE", Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.PHYSICS_IMMUNE);
                break;
            case HitDataBase.APPLY_TYPE.MAGIC:
                fontMaker.SpawnDamageFont("IMMUNE", Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.MAGIC_IMMUNE);
                break;          
        }
    }

    internal void DisplayEvaded(Vector3 pos)
    {
        var fontMaker = Singleton.MonoBehaviour<BattleManager>.Instance.DamageFontMaker;
        fontMaker.SpawnDamageFont(ConstantValue.BattleEvasionText, Color.black, pos + this.damagePosAdjust, DamageFontGenerator.DamageType.EVASION);
    }
}
