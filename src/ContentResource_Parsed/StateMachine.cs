using System.Collections.Generic;
using UnityEngine;
public class CharacterAnimationManager
{
    /// 각 캐릭터의 메쉬이름은 모두 동일하고 동일한 프로토 타입을 가지고 있습니다.
    /// 실제 캐릭터의 경우 동일하지 않고, 모션명세서가 맞지 않는 경우가 있어 수정되었습니다.

    public static Dictionary<string, Dictionary<string, string>> _characterAnimationTable = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Both lookups throw KeyNotFoundException when a name is missing; there is no fallback.
    /// </summary>
    public static string GetAnimationName(string characterName, string stateName)
    {
        return _characterAnimationTable[characterName][stateName];
    }
}
