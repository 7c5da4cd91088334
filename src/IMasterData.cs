// マスターデータのインターフェース
public interface IMasterData
{
	// マスターから作る
	void deserializeMaster(
		CSVObj.Row header,
		CSVObj.Row data);
}
