// Where an item sits in a list: its margins depend on it.
public enum LIST_ITEM_POSITION
{
	TOP,
	MIDDLE,
	BOTTOM,
}
