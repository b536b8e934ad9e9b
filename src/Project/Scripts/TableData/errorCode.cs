using UnityEngine;

/// <summary>
/// The member names build the message keys, so renaming a member changes its lookup key.
/// </summary>
public class errorCode
{
	/// <summary>
	/// Values up to 61 are positional, so inserting or reordering a member above them shifts every
	/// later code.
	/// </summary>
	public enum Code
    {
        invalid,                // 0 올바르지 않음,
        maintenance_server,     // 1 서버 점검 중,
        must_client_update,     // 2 클라이언트 업데이트
        need_client_update,     // 3 클라이언트 업데이트가 필요합니다.
        already_acquired,              // 4 에러코드로 넘어올 수 있는 ErrorCode | 이미 획득함.,
        not_meeting_the_requirements,  // 5 에러코드 조건 충족하지 않습니다.,
        adventure_is_not_started,      // 6 모험이 시작되지 않았습니다.,
        too_early_ending,              // 7 너무 빠른 종료,
        not_enough_gem,                // 8 젬이 부족합니다.,
        already_max_slot,              //  9 이미 최대 슬롯입니다.,
        too_many_heroes,      // 10 너무 많은 영웅,
        already_started,      // 11 이미 시작됨.,
        execution_limit,      // 12 실행 횟수 초과,
        not_enough_angel_reward_time_interval,      // 13 천사의 보물 주기 안됨.,
        not_enough_ancient_coin,       // 14 유물 코인이 부족합니다.,
        this_artifact_is_already_max_level,       // 15 이 유물은 이미 최대 레벨입니다.,
        not_enough_ad_ticket_time_interval, // 16 광고 티켓 주기가 부족합니다.,
        too_early_clear,       // 17 너무 빠른 클리어,
        not_existing_coupon,        //18 쿠폰이 존재하지 않습니다.,
        coupon_is_stockless,       // 19 쿠폰이 없습니다.,
        used_coupon,        //20 이미 사용한 쿠폰입니다.,
        not_enough_rune,        //21 룬이 부족합니다.,
        this_hero_is_not_hired,         //22 이 영웅은 고용되지 않았습니다.,
        hero_is_not_opened_yet,        //23 영웅이 아직 열리지 않았습니다.,
        already_evolved,        //24 이미 진화했습니다.,
        already_hero_is_hired,        //25 이미 고용한 영웅,
        not_enough_soul_stone,        //26 소울 스톤 부족,
        already_max_grade,        //27 이미 최고 등급,
        not_enough_honor_coin,        //28 명예 코인 부족
        not_enough_ticket,        //29 티켓이 부족합니다.,
        dungeon_is_not_started,        //30 던전이 시작되지 않았습니다.,
        already_ticket_slot_is_full_stack,        //31 티켓 슬롯이 이미 가득 차 있습니다.,
        overflowing_max_ticket,        //32 최대 티켓을 초과합니다.,
        not_enough_dungeon_ticket_time_interval,        //33 던전 티켓 주기가 부족합니다.,
        duel_is_not_started,        //34 듀얼이 시작되지 않았습니다,
        not_enough_league_ticket_time_interval,        //35 리그 티켓 주기가 부족합니다,
        reward_not_taken,        //36 보상 획득되지 않음,
        already_reward_taken,        //37 이미 보상 획득,
        already_exists_name,        //38 이미 존재하는 닉네임
        league_was_ended,        //39 리그 종료 
        is_forbidden_word,      //40 금칙어 체크
        already_first_share,        //41 이미 첫번째 공유를 함 
        not_enough_artifact_refresh_time_interval,      //42 유물 갱신 주기가 부족합니다.
        not_exists_recommendation_code,     //43 추천인 코드가 존재하지 않는다.
        not_allow_to_register_own_code,     //44 본인의 코드는 등록할 수 없습니다.
        already_register_recommendation,    //45 이미 추천인 코드를 등록하셨습니다.
        novice_league_was_ended,            //46 초보자 리그가 종료되었습니다 정상 동작
        invalid_request,                    //47 요청이 올바르지 않음,
        not_found_opponent,                 //48 리그의 상대를 찾을 수 없습니다.,
        expired_mail,        //49 메일이 만료됐습니다.,
        not_enough_talent_add_cost,        //50 선천 스킬 습득에 필요한 코스트가 부족합니다.,
        not_enough_talent_enchant_cost,        //51 선천 스킬 강화에 필요한 코스트가 부족합니다.,
        not_enough_inventory,        // 52 유물 슬롯이 부족합니다.,
        not_exist_enchant_compose_table,        //53 합성법이 없습니다.
        invaliad_advanced_compose_access,       //54 심화 합성에 접근 할 수 없는 아이템입니다.
        invalid_compose,        //55 올바르지 않은 합성 레시피 입니다.
        not_enough_compose_scroll,      //56  합성 스크롤이 부족합니다.
        not_found_enchant_compose_table,        //57 UpgradeComposeTable값을 읽지 못했습니다.
        not_enough_materials,   //58 심화 합성 재료가 부족합니다.
        not_complete_mission, //59 미션을 완료하지 않았습니다. 
        can_not_buy_yet,  // can_not_buy_yet = 60
        can_not_buy_more,  // can_not_buy_more = 61
        /// <summary>
        /// The explicit values pin 62 and 63 regardless of how many members come before them.
        /// </summary>
        user_uuid_none = 62,  // user_uuid_none = 62
        invalid_user_state = 63,  // invalid_user_state = 63
        /// <summary>
        /// num follows as 64, one past the last code, and is not an error itself.
        /// </summary>
        num, // num = 64
    }

    public errorCode()
    {
    }
	
    /// <summary>
    /// The key is "err_" plus the member name, for example err_not_enough_gem. An empty string is
    /// passed as the second argument.
    /// </summary>
    public static string ErrorMessage(Code errCode)
    {
        return Singleton.Normal<LanguageManager>.Instance.ConvertStringInLanguage("err_" + errCode.ToString(), string.Empty);
    }
}
