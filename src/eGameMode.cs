/// <summary>
/// Two game modes; Race is zero, so it is the default.
/// </summary>
public enum eGameMode
{
    Race,
    Outrun
};
