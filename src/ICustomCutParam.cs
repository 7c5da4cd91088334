/// <summary>
/// Start parameters of a made-up cut: each cut kind reads its own class of them.
/// </summary>
public interface ICustomCutParam
{
}
