// A text form kept by TextFormManager; nothing reads its contents yet.
public class TextFormData
{
}
