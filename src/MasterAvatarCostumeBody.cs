/// <summary>
/// Body costume master row; it adds nothing to AbstractMasterAvatarCostume.
/// </summary>
public class MasterAvatarCostumeBody : AbstractMasterAvatarCostume
{
}
