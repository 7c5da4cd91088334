/*
 * Turns queued avatar descriptions into icon textures one at a time: Update starts the next
 * request only while _creating is false, and calcRequest builds a character model, freezes it in a
 * motion, captures it, then destroys and unloads the model's resources before calling the
 * requester.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarIconManager : SingletonBaseWithGameObject<AvatarIconManager>
{
	public static readonly CharacterModel.RESOURCE[] DEFAULT_RESOURCES = new CharacterModel.RESOURCE[]
	{
		CharacterModel.RESOURCE.AVATAR,
		CharacterModel.RESOURCE.ANIM,
	};
			
	private class Request
	{
		public AbstractCharacter.Avatar				avatarInfo;
		public System.Action<Texture>				onCreated;
		public CharacterModel.RESOURCE[]	resTypes;
		public string						setMotion;
	}

	private const string DEFAULT_CHARA_NAME		= "AvatarIcon";
	private const string DEFAULT_CAPTURE_MOTION	= "Act_idle";

	private bool				_creating;
	private Queue<Request>		_queue	= new Queue<Request>();

	public void create(AbstractCharacter character, System.Action<Texture> onFinished)
	{
		create(character.avatar.Clone() as AbstractCharacter.Avatar, onFinished);
	}
	
	public void create(AbstractCharacter.Avatar avatarInformation, System.Action<Texture> onFinished, CharacterModel.RESOURCE[] res = null, string motion = null)
	{
		CharacterModel.RESOURCE[] resTypes = res != null ? res : DEFAULT_RESOURCES;
		
		Request request = new Request()
		{
			avatarInfo	= avatarInformation,
			onCreated	= onFinished,
			resTypes	= resTypes,
			setMotion	= motion,
		};
		_queue.Enqueue(request);
	}
	
	public void clearQueue()
	{
		// Only waiting requests are dropped; one already started still finishes and calls back.
		_queue.Clear();
	}
	
	private void Update()
	{
		if (_creating || 0 >= _queue.Count)
		{
			return;
		}
		
		_creating = true;
		
		Request request = _queue.Dequeue();
		
		// _creating is cleared only by this onEnd, which calcRequest runs on both the failure and
		// success paths, so the queue keeps moving.
		calcRequest(request, ()=>
		{
			_creating = false;
		});
	}
	
	private void calcRequest(Request request, System.Action onEnd)
	{
		Request req = request;
		CharacterModelUtils.createCharacterModel(DEFAULT_CHARA_NAME, req.avatarInfo, req.resTypes, (CharacterModel charaModel) =>
		{
			if (null == charaModel)
			{
				// When no model is built the request ends without calling its onCreated.
				onEnd();
				return;
			}
			
			//アニメーションを一枚絵にする
			charaModel.anim.SetTrigger(req.setMotion != null ? req.setMotion : DEFAULT_CAPTURE_MOTION);
			// Speed 0 holds the animator on the triggered motion, Act_idle unless another is
			// given, so the capture gets a still pose.
			charaModel.anim.speed	= 0.0f;

			charaModel.createAvatarIcon((Texture2D tex) =>
			{
				charaModel.avatar.SetActive(false);
				
				Sys.assert(tex != null, "Cant create avatar icon");
				
				//プレハブは必要ないので破棄
				charaModel.destroy(req.resTypes);
				charaModel.unload(req.resTypes);
				
				//お目当てのコールバックへ
				req.onCreated(tex);
				
				onEnd();
			});
		});
	}
}
