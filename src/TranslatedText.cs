/// <summary>
/// Holds one text value per language, as six public string fields.
/// </summary>
public class TranslatedText
{
    public string English;
    public string Russian;
    public string Spanish;
    public string French;
    public string Italian;
    public string German;
}
