/*
 * A scene component that shows a ranking's image at middle size on a serialized 3D ranking image,
 * asserting at Start that it is assigned.
 */
using UnityEngine;

public class RankersUnionBaseJukeBox : MonoBehaviour {

/** callbacks */
	private void Start(){

		Sys.assert( _rankingImage != null, "rankingImage is null." );
	}



/** fields */
	[SerializeField] private RankingImage3D _rankingImage;



/** methods */
	// ランキング画像設定
	public void init( MasterRanking ranking ){
		_rankingImage.set( ranking, AbstractRankingImage.TYPE.MIDDLE );
	}
}
