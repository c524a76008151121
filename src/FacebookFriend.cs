/// <summary>
/// Holds one friend entry's display name and id.
/// </summary>
public class FacebookFriend : FacebookBaseDTO
{
    public string name;
    public string id;
}
