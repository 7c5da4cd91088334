// ダミーデータドライバ
public interface IDummyDataDriver
{
	// ダミーデータを更新
	void updateDummyData();
}
