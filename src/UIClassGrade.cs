/*
 * Maps ranking grades to class grades and attaches the matching grade icon prefab under a parent
 * transform. The icon loads asynchronously. The parent's children are cleared both before the
 * request and when it completes, so overlapping requests leave only the icon from the last load to
 * finish.
 */
using System;
using System.Collections;
using UnityEngine;


/**
ランキングのグレード Extension
*/
public static class UIClassGrade
{
	// RankingGrade→ClassGradeのHashtable
	private static readonly Hashtable GRADES;


	static UIClassGrade()
	{
		GRADES = new Hashtable();
		GRADES.Add(RankingGrade.GRADE_1, MasterClass.GRADE.GRADE_1);
		GRADES.Add(RankingGrade.GRADE_2, MasterClass.GRADE.GRADE_2);
		GRADES.Add(RankingGrade.GRADE_3, MasterClass.GRADE.GRADE_3);
		GRADES.Add(RankingGrade.GRADE_4, MasterClass.GRADE.GRADE_4);
		GRADES.Add(RankingGrade.GRADE_5, MasterClass.GRADE.GRADE_5);
		GRADES.Add(RankingGrade.GRADE_6, MasterClass.GRADE.GRADE_6);
		GRADES.Add(RankingGrade.GRADE_7, MasterClass.GRADE.GRADE_7);
	}


	public static MasterClass.GRADE getClassGrade(RankingGrade rankingGrade)
	{
		// Asserts that the grade is one of the seven mapped values before unboxing the stored
		// enum.
		Sys.assert(GRADES.ContainsKey(rankingGrade), "unknown ranking grade " + rankingGrade.ToString());
		return (MasterClass.GRADE)GRADES[rankingGrade];
	}


	/**
	指定のプレハブを取得し、親に設定する
	*/
	public static void setGradePrefab(Transform gradeParent, MasterClass.GRADE grade, RankingGradeIcon.DISP_TYPE dispType, int? depth = null)
	{
		if (gradeParent == null)
		{
			return;
		}
		
		// すでに子がいる場合は破棄←ローディングの重複防止
		gradeParent.DestroyChildrenWithDetach();
		SingletonBaseWithGameObject<ResourceManager>
			.getInstance()
			.loadAsync<GameObject>(PathDef.PACK_TYPE.ROOMSCENE, MasterClass.getGradeParam(grade).prefabName, delegate(GameObject obj)
				{
					// Unity's == also reports a destroyed transform as null, so a parent destroyed
					// during loading receives nothing.
					if (gradeParent == null)
					{
						return;
					}

					// すでに子がいる場合は破棄←ローディングの重複防止
					gradeParent.DestroyChildrenWithDetach();
					
					GameObject gradeObj = obj;
					GameObject item     = UnityEngine.Object.Instantiate(gradeObj) as GameObject;
					item.transform.SetParentKeepingLocalWithoutLayer(gradeParent);
					RankingGradeIcon gradeIcon = item.GetComponent<RankingGradeIcon>();
					Sys.assert(gradeIcon != null, "icon is null.");
					
					gradeIcon.setType(dispType);

					// Depth is applied only when a value is given; otherwise the prefab keeps its
					// own depth.
					if (depth.HasValue)
					{
						gradeIcon.setDepth((int)depth);
					}
				});
	}
	
	// for Ranking.RankingGrade.
	public static void setGradePrefab(Transform gradeParent, RankingGrade grade, RankingGradeIcon.DISP_TYPE dispType)
	{
		setGradePrefab(gradeParent, getClassGrade(grade), dispType);
	}
}
