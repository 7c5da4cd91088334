/*
 * Three label cells that StaffRollUI instantiates to build the scrolling credits: a project
 * heading, a company heading, and a post with its person names. Each init reparents the cell under
 * the given parent while keeping its local transform, places it at the given local position and
 * fills its labels. The caller reads height after init to move its layout cursor down past the
 * cell.
 */
using UnityEngine;

/** <summary>スタッフロールセル：会社.</summary> */
public class StaffRollCellCompany : MonoBehaviour
{
	[SerializeField] private	UILabel _company	= null;
	
	/// <summary>
	/// StaffRollUI reads this after init to work out where the next cell goes.
	/// </summary>
	public float height { get { return _company.height; } }

	//------------------------------------------------------------------
	public void init(Transform parent, Vector3 pos, MasterStaffCompany company)
	{
		transform.SetParentKeepingLocalWithoutLayer(parent);

		transform.localPosition = pos;

		_company.text = company.companyName;
	}

	/** <summary> Use this for initialization.</summary> */
	private void Start()
	{
		Sys.assert(_company != null, "company is null.");
	}
}

/** <summary>スタッフロールセル：担当人達.</summary> */
public class StaffRollCellPersons : MonoBehaviour
{
	[SerializeField] private	UILabel _post	= null;
	[SerializeField] private	UILabel _names	= null;
	
	/// <summary>
	/// Uses the taller of the two labels, so a long name list that runs past the post label pushes
	/// the next cell down by its full height.
	/// </summary>
	public float height { get { return Mathf.Max(_post.height, _names.height); } }

	//------------------------------------------------------------------
	public void init(Transform parent, Vector3 pos, MasterStaffPost post, MasterStaffPerson[] persons)
	{
		transform.SetParentKeepingLocalWithoutLayer(parent);

		transform.localPosition = pos;

		_post.text = post.postName;

		_names.text = string.Empty;
		foreach(MasterStaffPerson person in persons)
		{
			// Puts a newline between names, so persons A and B give the label text "A\nB", one
			// name per line.
			if(!string.IsNullOrEmpty(_names.text))
			{
				_names.text += "\n";
			}
			_names.text += person.name;
		}
	}

	/** <summary> Use this for initialization.</summary> */
	private void Start()
	{
		Sys.assert(_post != null, "post is null.");
		Sys.assert(_names != null, "names is null.");
	}
}

/** <summary>スタッフロールセル：プロジェクト.</summary> */
public class StaffRollCellProject : MonoBehaviour
{
	[SerializeField] private	UILabel _project	= null;
	
	public float height { get { return _project.height; } }

	//------------------------------------------------------------------
	public void init(Transform parent, Vector3 pos, MasterStaffProject project)
	{
		transform.SetParentKeepingLocalWithoutLayer(parent);

		transform.localPosition = pos;

		_project.text = project.projectName;
	}

	/** <summary> Use this for initialization.</summary> */
	private void Start()
	{
		Sys.assert(_project != null, "project is null.");
	}

	/** <summary> Update this for update <c>MonoBehaviour</c>.</summary> */
	private void Update()
	{
	}
}
