/// <summary>
/// Holds the next and previous page links of a paged response.
/// </summary>
public class FacebookResultsPaging : FacebookBaseDTO
{
    public string next, previous;
}
