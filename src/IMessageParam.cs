/// <summary>
/// Read-only data for one message: name, text, face sprite, voice, BGM volume rate and a face
/// animation flag.
/// </summary>
public interface IMessageParam
{
	string name { get; }
	string contentString { get; }
	string faceSpriteName { get; }
	string voice { get; }
	float volumeRateBGM { get; }
	bool animFaceImage { get; }
}
