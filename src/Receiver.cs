using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// コールバック登録で使うクラス.
/// </summary>
public class Receiver<T> : IReceiver<T>
{
	/// <summary>
	/// For each key, a Hashtable maps an integer index to the callback; the index is what a Handle
	/// stores.
	/// </summary>
	private Dictionary<T, Hashtable> _typeCBs = new Dictionary<T, Hashtable>();
	private readonly object _lock = new object();

	// implement IReceiver

	public IHandle addCB(T key, Action<object> callback)
	{
		Sys.assert(callback != null, "callback is null.");

		// Gives out the lowest free index. For example, with 0, 1 and 2 taken and 1 removed, the
		// next add gets 1 again. Keep a handle only until its rmCB.
		int index = 0;
		lock (_lock)
		{
			if (_typeCBs.ContainsKey(key) == false)
			{
				_typeCBs.Add(key, new Hashtable());
			}

			// 使われていないインデックスを探す
			Hashtable cbs = _typeCBs[key];
			while (cbs.ContainsKey(index))
			{
				index++;
			}

			cbs.Add(index, callback);
		}

		return new Handle(key, index);
	}

	public void rmCB(IHandle h)
	{
		Sys.assert(h != null, "receiver handle is null.");
		Sys.assert(h is Handle, "receiver handle is not Receiver.Handle.");

		Handle handle = (Handle)h;

		lock (_lock)
		{
			if (_typeCBs.ContainsKey(handle.key) == false)
			{
				return;
			}

			Hashtable cbs = _typeCBs[handle.key];
			if (cbs.ContainsKey(handle.index) == false)
			{
				return;
			}

			cbs.Remove(handle.index);
			// When a key's last callback is removed, the key is dropped too, so callCB finds
			// nothing for it.
			if (cbs.Count == 0)
			{
				_typeCBs.Remove(handle.key);
			}
		}
	}

	public void callCB(T k, object arg)
	{
		Action<object>[] list;
		lock (_lock)
		{
			if (!_typeCBs.ContainsKey(k))
			{
				return;
			}

			Hashtable tid = _typeCBs[k];
			list = new Action<object>[tid.Count];
			tid.Values.CopyTo(list, 0);
		}

		// Hashtable order is unspecified, so callbacks do not run in the order they were added.
		// Callbacks added or removed from inside a callback take effect from the next callCB.
		foreach (Action<object> cb in list)
		{
			cb(arg);
		}
	}

	/// <summary>
	/// ハンドル.
	/// </summary>
	private class Handle : IHandle
	{
		private T _key;
		private int _index;

		public Handle(T k, int i)
		{
			_key = k;
			_index = i;
		}

		/// <summary>
		/// キー取得.
		/// </summary>
		public T key
		{
			get { return _key; }
		}

		public int index
		{
			get { return _index; }
		}
	}
}
