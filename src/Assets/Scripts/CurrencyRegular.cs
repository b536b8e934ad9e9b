// A plain currency that is just an amount (gem, gold, rune stone, tickets, soul stones ...).
public class CurrencyRegular : CurrencyBase
{
}
