/*
 * Base for effect components that, once init parents the object and snapshots its local transform
 * into a private copy of a Param, re-place it each LateUpdate relative to a root or a named
 * descendant of it, adding serialized offsets to that snapshot. Param keeps the link flags and
 * cached values, and the component calls its update methods only for the linked channels.
 * Subclasses supply emitting, colouring and alpha fading, while disp and nodisp hide and restore
 * renderers.
 */
using UnityEngine;
using System;

public abstract class AbstractEffect : MonoBehaviour, IEffect
{
	[Serializable]
	public class Param : ICloneable
	{
		Transform _parent;
		Transform _target;

		// const
		[SerializeField]
		bool _isRotLocal;
		[SerializeField]
		bool _isSclLocal;

		// cache
		Vector3 _localPos = Vector3.zero;
		Vector3 _localRot = Vector3.zero;
		Vector3 _localScl = Vector3.one;
		
		[SerializeField]
		Vector3 _posOffset = Vector3.zero;
		[SerializeField]
		Vector3 _rotOffset = Vector3.zero;
		[SerializeField]
		Vector3 _sclOffset = Vector3.one;

		[SerializeField]
		string _targetName = string.Empty;
		[SerializeField]
		bool _isPosLink = true;
		[SerializeField]
		bool _isRotLink = true;
		[SerializeField]
		bool _isSclLink = true;

		public bool isPosLink
		{
			get { return _isPosLink; }
		}
		public bool isRotLink
		{
			get { return _isRotLink; }
		}
		public bool isSclLink
		{
			get { return _isSclLink; }
		}

		public Param()
		{
		}
		public Param(Vector3 posOffset, Vector3 rotOffset, Vector3 sclOffset,
					 string targetName = "",
					 bool isPosLink = true, bool isRotLink = true, bool isSclLink = true,
					 bool isRotLocal = false, bool isSclLocal = false
		 )
		{
			_posOffset = posOffset;
			_rotOffset = rotOffset;
			_sclOffset = sclOffset;
			_targetName = targetName;
			_isPosLink = isPosLink;
			_isRotLink = isRotLink;
			_isSclLink = isSclLink;
			_isRotLocal = isRotLocal;
			_isSclLocal = isSclLocal;
		}

		public object Clone()
		{
			// Copies only the serialized settings; parent, target and cached local values stay
			// unset until init runs on the clone.
			return new Param(_posOffset, _rotOffset, _sclOffset, _targetName, _isPosLink, _isRotLink, _isSclLink, _isRotLocal, _isSclLocal);
		}

		public void init(Transform effTrans, Transform root)
		{
			Sys.assert(effTrans != null, "effect transform is null.");

			// These local values, read once, are the base that offsets are added to on every later
			// update.
			_localPos = effTrans.localPosition;
			_localRot = effTrans.localEulerAngles;
			_localScl = effTrans.localScale;
			_parent = root;
			// With no root or an empty target name, _target stays null and the root itself is the
			// anchor.
			if (_parent != null && !string.IsNullOrEmpty(_targetName))
			{
				_target = _parent.FindRecursively(_targetName);
				Sys.assert(_target != null, "effect target obj is not found.");
			}
			updatePos(effTrans);
			updateRot(effTrans);
			updateScl(effTrans);
		}

		public void updatePos(Transform effTrans)
		{
			// Without a root this sum is a world position; otherwise it is rotated into the
			// anchor's frame, ignoring scale: anchor turned 90° about Y with pos (1,0,0) gives
			// anchor position plus (0,0,-1).
			Vector3 pos = _localPos + _posOffset;
			if (_parent == null)
			{
				effTrans.position = pos;
				return;
			}

			if (_target != null)
			{
				Matrix4x4 rot = Matrix4x4.TRS(_target.position, _target.rotation, Vector3.one);
				effTrans.position = _target.position + rot.MultiplyVector(pos);
			}
			else // 親リンク
			{
				Matrix4x4 rot = Matrix4x4.TRS(_parent.position, _parent.rotation, Vector3.one);
				effTrans.position = _parent.position + rot.MultiplyVector(pos);
			}
		}

		public void updateRot(Transform effTrans)
		{
			// Without a root the sum is the world rotation; otherwise it is applied on top of the
			// target's rotation only when _isRotLocal is set, else on top of the root's.
			Vector3 rot = _localRot + _rotOffset;
			effTrans.eulerAngles = rot;
			if (_parent == null)
			{
				return;
			}

			if (_isRotLocal && _target != null)
			{
				effTrans.rotation = _target.rotation;
				effTrans.Rotate(rot, Space.Self);
			}
			else // グローバルか親リンク
			{
				effTrans.rotation = _parent.rotation;
				effTrans.Rotate(rot, Space.Self);
			}
		}

		public void updateScl(Transform effTrans)
		{
			// Component-wise: local scale (2,2,2) with offset (1,0.5,1) gives (2,1,2), further
			// multiplied by the target's local scale when _isSclLocal is set.
			Vector3 scl = Vector3.Scale(_localScl, _sclOffset);
			if (_isSclLocal && _target != null)
			{
				scl.Scale(_target.localScale);
			}
			effTrans.localScale = scl;
		}
	}

	Param _param;
	Renderer[] _renderers;
	Renderer[] _undispRens;

	public abstract void emit(Action onFinished = null);

	public abstract void setColor(Color color);

	public abstract void startAlphaMode();

	public abstract void setAlphaRate(float rate);

	public abstract void endAlphaMode();

	public virtual void init(Transform parent, Transform root, Param param = null)
	{
		// Keeping local values here means the snapshot in Param.init holds the prefab's own local
		// transform.
		transform.SetParent(parent, false);
		_renderers = GetComponentsInChildren<Renderer>(true);

		if (param != null)
		{
			_param = param.Clone() as Param;	
		}
		else
		{
			_param = new Param();
		}
		_param.init(transform, root);
	}

	public virtual void stopEmit()
	{
		stop();
	}

	public virtual void stop()
	{
		Destroy(gameObject);
	}

	public void disp()
	{
		if (_undispRens == null) return;
		foreach (Renderer ren in _undispRens)
		{
			ren.enabled = true;
		}
		_undispRens = null;
	}
	public void nodisp()
	{
		// Only renderers enabled now are recorded, so ones already off stay off after disp; a
		// non-null list marks the hidden state and blocks repeat calls.
		if (_undispRens != null) return;
		_undispRens = Array.FindAll(_renderers, r => r.enabled);
		foreach (Renderer ren in _undispRens)
		{
			ren.enabled = false;
		}
	}

	protected virtual void LateUpdate()
	{
		// _param is null until init; LateUpdate lets anchors finish moving this frame first.
		if (_param == null) return;

		if (_param.isPosLink)
		{
			_param.updatePos(transform);
		}
		if (_param.isRotLink)
		{
			_param.updateRot(transform);
		}
		if (_param.isSclLink)
		{
			_param.updateScl(transform);
		}
	}
}
