/// <summary>
/// Skin color master row; all its fields and parsing come from AbstractMasterAvatarColor.
/// </summary>
public class MasterAvatarColorSkin : AbstractMasterAvatarColor
{
}
