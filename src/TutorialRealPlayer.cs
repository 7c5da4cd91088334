/*
 * Tutorial real-player controller. On loading it creates a unit for each name in the floor's
 * tutorial master entries, then runs the base loading. When the tutorial save data records a used
 * card, every real player replies with that card. The replies are stored on the player's dungeon
 * data, the save data is cleared, and the summed luck bonus is sent to the server.
 */
using System.Collections.Generic;

public class TutorialRealPlayer : GameMainRealPlayer
{
	public TutorialRealPlayer()
	{
	}

	protected override void entryLoading(TaskFSM fsm)
	{
		TaskSystem.Tasks tasks = new TaskSystem.Tasks();

		DataManager dataMng = SingletonBase<DataManager>.getInstance();

		uint floorId = dataMng.player.getMine().getCurrentPlayerCharacter().dungeon.floorId;
		List<MasterTutorialRealPlayer> rPcs = dataMng.masterTutorialRealPc.getByFloorId(floorId);
		foreach (MasterTutorialRealPlayer m in rPcs)
		{
			// A name that is already registered is skipped, so repeated loading or duplicate
			// master names add no second unit.
			if (_rPlayers.ContainsKey(m.name))
			{
				continue;
			}

			RealPlayerCharacter data = createRealPlayerCharacter(m);
			GameMainRealPlayerUnit unit = createUnit(tasks, data, false);
			_rPlayers.Add(m.name, unit);
		}

		// These tasks are queued before base.entryLoading runs, so they come ahead of anything the
		// base loading adds.
		fsm.add(tasks);

		base.entryLoading(fsm);
	}

	protected override List<Reply> getReplys()
	{
		List<Reply> result = new List<Reply>();
		if (_rPlayers.Count == 0)
		{
			return result;
		}

		uint usedCardId = _scene.unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.usedCardId;
		if (usedCardId == 0)
		{
			return result;
		}

		MasterCard card = SingletonBase<DataManager>.getInstance().masterCard.get(usedCardId);
		// The numbers passed to Reply count up from 1 in dictionary order. For example, two real
		// players get 1 and 2, each with the card's luckMaxBase.
		uint count = 0;
		foreach (GameMainRealPlayerUnit r in _rPlayers.Values)
		{
			++count;
			result.Add(new Reply(count, r.chara, card, card.luckMaxBase));
		}

		if (result.Count > 0)
		{
			foreach (Reply r in result)
			{
				scene.unitCtrl.playerCtrl.player.getCurrentPlayerCharacter().playerDungeon.receivedReplys.Add(r.replyId, r);
			}
		}

		// Once the used card is cleared, a later call returns no replies until another card is
		// recorded.
		_scene.unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.usedCardId = 0;
		_scene.unitCtrl.playerCtrl.chara.playerDungeon.tutorialSaveData.targetCharaCodes.Clear();
		return result;
	}

	protected override void replyNetworkApiTask(TaskFSM fsm, TaskSystem.Tasks tasks, List<Reply> replys)
	{
		if (replys.Count == 0)
		{
			return;
		}

		NetworkApiAddLuckMax api = new NetworkApiAddLuckMax();
		uint addLuckMax = 0;
		// Example: two replies with a luckMaxBonus of 10 each send a value of 20 in a single
		// request.
		replys.ForEach(reply =>
		{
			addLuckMax += reply.luckMaxBonus;
		});
		api.value = addLuckMax;
		fsm.add(new NetworkApiTask(api, tasks));
	}

	private RealPlayerCharacter createRealPlayerCharacter(MasterTutorialRealPlayer master)
	{
		DataManager dataMng = SingletonBase<DataManager>.getInstance();

		DungeonPlay dp = dataMng.player.getMine().getCurrentPlayerCharacter().dungeon;
		DungeonFloor floor = dataMng.dungeon.getFloor(dp.dungeonId, dp.floorId);

		RealPlayerCharacter data = new RealPlayerCharacter(0);
		data.characterCode = master.name;
		// values[0] set to "m" selects male and anything else selects female. values[1] is a point
		// tag, and the first matching point becomes the start point.
		data.avatar.gender = master.values[0] == "m" ? AbstractMasterAvatar.GENDER.MALE : AbstractMasterAvatar.GENDER.FEMALE;
		data.name = data.characterCode;

		List<DungeonPoint> rpPoints = floor.getPointsByTag(master.values[1]);
		Sys.assert(rpPoints.Count > 0, "realPlayer entry failed");
		data.dungeon.pointId = rpPoints[0].pointId;

		MasterAvatarDriver avaMaster = dataMng.masterAvatar;
		uint classId;
		// A class value that does not parse as a uint falls back to 1.
		if (!uint.TryParse(master.values[2], out classId))
		{
			classId = 1;
		}

		MasterClass masterClass = avaMaster.getClass(classId, MasterClass.GRADE.GRADE_1);
		data.avatar.classInfo = masterClass;

		data.avatar.hat = avaMaster.getCosHead(masterClass.costumeHeadId);
		data.avatar.body = avaMaster.getCosBody(masterClass.costumeBodyId);

		// Fields 3 to 9 are optional; a 0 leaves that part or colour as the new character holds
		// it.
		uint personality = master.getUintValue(3);
		if (personality != 0)
		{
			data.avatar.personality = avaMaster.getPersonality(personality);
		}

		uint hair = master.getUintValue(4);
		if (hair != 0)
		{
			data.avatar.hair = avaMaster.getHair(hair);
		}

		uint eye = master.getUintValue(5);
		if (eye != 0)
		{
			data.avatar.eye = avaMaster.getEye(eye);
		}

		uint mouth = master.getUintValue(6);
		if (mouth != 0)
		{
			data.avatar.mouth = avaMaster.getMouth(mouth);
		}

		uint hairColor = master.getUintValue(7);
		if (hairColor != 0)
		{
			data.avatar.hairColorId = hairColor;
		}

		uint skinColor = master.getUintValue(8);
		if (skinColor != 0)
		{
			data.avatar.skinColorId = skinColor;
		}

		uint eyeColor = master.getUintValue(9);
		if (eyeColor != 0)
		{
			data.avatar.eyeColorId = eyeColor;
		}

		return data;
	}
}
