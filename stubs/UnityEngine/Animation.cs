// Stand-in for the Unity engine: Animator and ParticleSystem. There are no clips or emitters
// here: an Animator keeps its parameters and the state last played, whose normalized time runs
// one unit a second times speed; a ParticleSystem keeps whether it plays. A controller whose
// data (data/assets/<path>.json) names its entry state ("_entryState": "Base Layer.idle") starts
// its Animator there, and the transition that a trigger fires takes the trigger at the next frame
// and, its clip having no length here, is back in the entry state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		[SerializeField] internal string _entryState = null;
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}

	public struct AnimatorStateInfo
	{
		internal int _nameHash;
		internal float _normalizedTime;

		public int nameHash { get { return _nameHash; } }
		public float normalizedTime { get { return _normalizedTime; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == _nameHash; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
		readonly Dictionary<int, int> _triggerFrames = new Dictionary<int, int>();
		int _stateHash;
		float _stateStart;
		float _startPoint;
		RuntimeAnimatorController _controller;

		public RuntimeAnimatorController runtimeAnimatorController {
			get { return _controller; }
			set {
				_controller = value;
				if (entryState != null) Play(entryState);
			}
		}

		string entryState { get { return _controller == null || string.IsNullOrEmpty(_controller._entryState) ? null : _controller._entryState; } }
		public AnimatorCullingMode cullingMode { get; set; }
		public bool applyRootMotion { get; set; }
		public float speed { get; set; } = 1f;

		// FNV-1a of the name's UTF-8 bytes
		public static int StringToHash(string name) {
			uint h = 2166136261;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name)) {
				h = (h ^ b) * 16777619;
			}
			return (int)h;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			AnimatorStateInfo info = new AnimatorStateInfo();
			info._nameHash = _stateHash;
			info._normalizedTime = _startPoint + (Time.time - _stateStart) * speed;
			return info;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }

		public void Play(int stateNameHash, int layer, float normalizedTime) {
			_stateHash = stateNameHash;
			_stateStart = Time.time;
			_startPoint = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void SetTrigger(string name) { _parameters[StringToHash(name)] = true; _triggerFrames[StringToHash(name)] = StandIn.frameCount; }
		public void SetBool(string name, bool value) { _parameters[StringToHash(name)] = value; }
		public void SetFloat(string name, float value) { _parameters[StringToHash(name)] = value; }
		public void SetInteger(string name, int value) { _parameters[StringToHash(name)] = value; }
		public bool GetBool(string name) { return get(name, false); }
		public float GetFloat(string name) { return get(name, 0f); }
		public int GetInteger(string name) { return get(name, 0); }

		T get<T>(string name, T fallback) {
			object v;
			int h = StringToHash(name), frame;
			if (entryState != null && _triggerFrames.TryGetValue(h, out frame) && StandIn.frameCount > frame) {
				_triggerFrames.Remove(h);
				_parameters.Remove(h);
				Play(entryState);
			}
			return _parameters.TryGetValue(h, out v) && v is T ? (T)v : fallback;
		}
	}

	public class ParticleSystem : Component
	{
		bool _playing;
		bool _paused;

		public bool enableEmission { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		// nothing is emitted without an emitter's data
		public int particleCount { get { return 0; } }

		public void Play() { _playing = true; _paused = false; }
		public void Pause() { if (_playing) _paused = true; }
		public void Stop() { _playing = false; _paused = false; }
		public void Clear() {}
		public bool IsAlive() { return _playing; }
	}
}
