/*
 * Tints a mesh and remaps its UVs starting from the original vertex colors and UVs captured in
 * Start. Setters store a value and mark the component dirty; Update rebuilds colors and UVs when
 * dirty or when the every-frame flag is set, so edits apply on the next frame.
 */
using UnityEngine;

public class MeshController : MonoBehaviour {
	///////////////////////////////////////////////
	//	property

	Color[] _orgColors = null;
	Vector2[] _orgUVs = null;
	Mesh _mesh = null;

	[SerializeField]
	MeshFilter _meshFilter;
	[SerializeField]
	bool _isEveryUpdate;

	bool _isDirty = true;

	[SerializeField]
	Color _color = Color.white;
	public Color color{
		get{
			return _color;
		}
	}

	[SerializeField]
	float _alpha = 1.0f;
	public float alpha{
		get{
			return _alpha;
		}
	}

	[SerializeField]
	Vector2 _tiling = Vector2.one;
	public Vector2 tiling{
		get{
			return _tiling;
		}
	}

	[SerializeField]
	Vector2 _offset = Vector2.zero;
	public Vector2 offset{
		get{
			return _offset;
		}
	}

	[SerializeField]
	Rect _mapping = new Rect(0,0,1,1);
	public Rect mapping{
		get{
			return _mapping;
		}
	}

	///////////////////////////////////////////////
	//	public
	
	public void init(MeshFilter meshFilter, bool isUpdateEveryFrame){
		_meshFilter = meshFilter;
		_isEveryUpdate = isUpdateEveryFrame;
		_isDirty = false;
	}

	public void setColor(Color vertexColor){
		_color = vertexColor;
		_isDirty = true;
	}
	
	public void setAlpha(float a){
		_alpha = a;
		_isDirty = true;
	}

	public void setTO(Vector2 t, Vector2 o){
		_tiling = t;
		_offset = o;
		_isDirty = true;
	}

	public void setMapping(Rect mappingBorder){
		_mapping = mappingBorder;
		_isDirty = true;
	}

	//---- Start & Update ----
	void Start(){
		// The mesh property gives this filter its own instance, so color and UV edits do not
		// change the shared asset.
		_mesh = _meshFilter.mesh;
		int vc = _mesh.vertexCount;
		// An empty mesh leaves the originals null, which makes every later Update return early.
		if(vc <= 0)return;

		_mesh.MarkDynamic();

		Color[] colors = _mesh.colors;
		// A mesh without vertex colors is treated as all white, so tinting then equals the set
		// color.
		if(colors == null || colors.Length <= 0){
			colors = new Color[vc];
			for(int i=0; i<vc; ++i)
				colors[i] = Color.white;
		}

		_orgColors = colors;
		_orgUVs = _mesh.uv;
		updateMesh ();
	}

	void Update(){
		if(_meshFilter == null || _orgColors == null || _orgUVs == null)
			return;

		if(!_isEveryUpdate && !_isDirty)
			return;

		updateMesh ();
		_isDirty = false;
	}

	void updateMesh(){
		int vc = _mesh.vertexCount;
		if(vc <= 0)return;

		Color[] colors = _mesh.colors;
		if(colors == null || colors.Length <= 0){
			colors = new Color[vc];
		}
		Sys.assert(vc == _orgColors.Length, "org colors length not same mesh colors length.");
		Color toColor = _color;
		// Alpha scales only the tint's alpha: color alpha 1 with alpha 0.5 halves each original
		// vertex alpha.
		toColor.a *= _alpha;
		for(int i=0; i<vc; ++i){
			colors[i] = _orgColors[i] * toColor;
		}
		_mesh.colors = colors;
		
		Vector2[] uvs = _mesh.uv;
		calcUVs (_orgUVs, ref uvs);
		_mesh.uv = uvs;
	}

	//UV座標の計算
	void calcUVs(Vector2[] uvs, ref Vector2[] dst){
		if(uvs == null)return;
		int length = uvs.Length;
		if(length <= 0)return;

		//---- calc ----
		for(int i=0; i<uvs.Length; ++i){
			//UVの更新
			Vector2 uv = uvs[i];
			
			//tiling & offset
			Vector2 toUV = Vector2.zero;
			// Tiling and offset apply first, then the result is placed in the mapping rect: uv
			// 0.5,0.5 with tiling 2,2 and offset 0.1,0 gives 1.1,1.0, and mapping x 0.5, y 0,
			// width 0.5, height 0.5 turns it into 1.05,0.5.
			toUV.x = uv.x * _tiling.x + _offset.x;
			toUV.y = uv.y * _tiling.y + _offset.y;
			
			//frame指定
			toUV.x = _mapping.x + toUV.x * _mapping.width;
			toUV.y = _mapping.y + toUV.y * _mapping.height;
			
			//反映
			dst[i] = toUV;
		}
	}
}
