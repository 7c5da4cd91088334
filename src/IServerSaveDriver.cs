/// <summary>
/// Driver that receives a server save response as an untyped object through updateFromServerSave.
/// </summary>
public interface IServerSaveDriver
{
	void updateFromServerSave(object response);
}
