// Kinds of text form that TextFormManager keeps; no kind is used yet.
public enum TEXT_FORM_TYPE
{
}
