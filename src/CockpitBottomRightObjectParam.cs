/*
	描画部品（右下）パラメタ
*/
public class CockpitBottomRightObjectParam : AbstractPrefabParam
{
}
