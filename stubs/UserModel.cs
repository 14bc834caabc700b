// Stand-in for the unpublished Melrinix.X.Auth.Contracts package: the signed-in user.
namespace Melrinix.X.Auth.Contracts;

public class UserModel
{
    public Guid Id {get; set; }
    public bool IsAdmin {get; set; }
    public List<UserBusiness> Businesses {get; set; } = new();
}

/// <summary>A business of the user's, with the user's role in it.</summary>
public class UserBusiness
{
    public Guid Id {get; set; }
    public string Role {get; set; } = string.Empty;
}
