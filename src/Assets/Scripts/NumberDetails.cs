// A number split for display: FormattedNumber and its Scale word (empty below a million)
public class NumberDetails
{
    public string FormattedNumber;
    public string Scale;

    public NumberDetails(string _formattedNumber, string _scale)
    {
        FormattedNumber = _formattedNumber;
        Scale = _scale;
    }
}
