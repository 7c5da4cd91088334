/// <summary>
/// Base for the archive screen's UI objects: the frame-in, frame-out and hide calls do nothing, and
/// Start can be overridden.
/// </summary>
public abstract class AbstractLostArchiveUIObject : AbstractPrefab, ILostArchiveUIObject {
	protected AbstractLostArchiveUIObject() {}

	public void frameIn() {
		// 処理無し
	}

	public void frameOut() {
		// 処理無し
	}

	public void undisp() {
		// 処理無し.
	}

	protected virtual void Start() {}
}
