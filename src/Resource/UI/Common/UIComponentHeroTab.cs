/// <summary>
/// 영웅탭에서만 사용하는 컴포넌트 입니다.
/// </summary>
public class UIComponentHeroTab : UIComponent
{

}
