/*
 * Builds a dungeon info panel from a description template, filling placeholders and laying out the
 * result inside a scroll view. setData substitutes the [REQUIRE] entry requirements, the
 * <<curLostCount>> and <<maxLostCount>> counters and the [LOST] series list, then splits the text
 * on separator markers. Each segment becomes a cloned label with separator sprites between them;
 * createLabel and createSeparator each take the current top-left offset and return it moved down
 * by what they placed. Each clone goes into _descGos, which the next setData call destroys before
 * laying out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonInfoView : MonoBehaviour
{
    private const string REQUIRE_KEY = "[REQUIRE]";
    private const string LOST_KEY = "[LOST]";

    [SerializeField]
    private UIScrollView _scrollView;
    [SerializeField]
    private UILabel _labelDummy;
    [SerializeField]
    private UISprite _spriteDummy;
    [SerializeField]
    private UIGrid _gridDummy;
    [SerializeField]
    private UISprite _iconDummy;

    // 周回条件表示を配置したオブジェクトを保持
    private List<GameObject> _descGos = new List<GameObject>();

    // 区切りのキー
    static readonly string[] SEPARATOR_KEYS = new string[] {"\n[SEPARATOR]\n"};

    public void setData(Dungeon dungeon, string desc)
    {
        Sys.assert(_scrollView != null, "scrollview is null.");
        Sys.assert(_labelDummy != null, "label Dummy is null.");
        Sys.assert(_spriteDummy != null, "sprite Dummy is null.");
        Sys.assert(_gridDummy != null, "grid Dummy is null.");
        Sys.assert(_iconDummy != null, "icon Dummy is null.");

        var dataMng = SingletonBase<DataManager>.getInstance();
        var masterLocale = SingletonBase<DataManager>.getInstance().masterLocale;

        // 周回条件を作る
        string requireStr = string.Empty;
        List<MasterDungeonRequire> list = dataMng.masterDungeonRequire.getList(dungeon.m.dungeonId);
        list.ForEach(
            delegate(MasterDungeonRequire require)
            {
                requireStr += UIDungeonRequire.getRequire(require, dungeon) + "\n";
            }
        );

        if (requireStr != string.Empty)
        {
            // Drops the trailing newline added after the last requirement, so three requirements
            // give three lines with no blank line after them.
            requireStr = requireStr.Substring(0, requireStr.Length - 1);
        }
        else
        {
            // 設定項目が見つからなかった場合は「なし」
            requireStr = masterLocale.get(LocaleDef.COMMON.UNDEFINED).msg;
        }

        desc = desc.Replace(REQUIRE_KEY, requireStr);

        // 消えた世界のアの収集情報
        var player = dataMng.player.getMine();
        var lostDriver = dataMng.masterLost;

        string lostStr = string.Empty;
        uint[] result = dungeon.m.seriesIds;
        int curLostCount = 0;
        int haveLostCount = 0;

        // Series the player has no record of are skipped; completed series count toward
        // curLostCount, and incomplete series with at least one lost item count toward
        // haveLostCount and add a list line.
        foreach (uint loSerieId in result)
        {
            if (!player.isExistLostSeries(loSerieId))
            {
                continue;
            }

            LostSeries lostSeries = player.getLostSeries(loSerieId);
            if (lostSeries.isCompleted)
            {
                curLostCount++;
            }
            else
            {
                Dictionary<uint, Lost> getloses = player.getLosts(loSerieId);
                if (getloses.Count <= 0)
                {
                    continue;
                }

                haveLostCount++;

                List<MasterSeriesLost> list2 = lostDriver.getLostWithSeries(loSerieId);
                string str = list2[0].name;
                // Each line uses the first master entry's name minus its last character, indented
                // by a full-width space.
                str = str.Substring(0, str.Length - 1);
                lostStr += "　" + str + "\n";
            }
        }

        desc = desc.Replace("<<curLostCount>>", curLostCount.ToString()).
            Replace("<<maxLostCount>>", result.Length.ToString());

        // With three series ids, one completed and one incomplete with items, the counters read 1
        // and 3 and one line is listed; an empty seriesIds also takes this branch because 0 equals
        // 0.
        if (curLostCount == result.Length)
        {
            // 全部収集完
            lostStr = "　" + masterLocale.get(LocaleDef.LOST_ARCHIVE.NoResidueAll).msg;
        }
        else if (haveLostCount == 0)
        {
            // なし
            lostStr = "　" + masterLocale.get(LocaleDef.LOST_ARCHIVE.NoResidue).msg;
        }
        desc = desc.Replace(LOST_KEY, lostStr);

        // 区切り値で分けて配置していく
        string[] splitedDesc = desc.Split(SEPARATOR_KEYS, System.StringSplitOptions.RemoveEmptyEntries);

        // 前回生成したものを破棄
        foreach (GameObject go in _descGos)
        {
            // Icon clones are children of grid clones held in this list, so destroying the list's
            // objects removes them too.
            Destroy(go.gameObject);
        }
        _descGos.Clear();

        int cnt = 0;
        // Start at the panel's top-left corner inset by clip softness; a 400 by 300 panel with
        // softness 4,4 starts at -196, 146.
        Vector2 offset = new Vector2(-_scrollView.panel.width * 0.5f + _scrollView.panel.clipSoftness.x,
            _scrollView.panel.height * 0.5f - _scrollView.panel.clipSoftness.y);

        // The first segment gets no separator above it; each later one is preceded by a separator
        // sprite.
        if (cnt < splitedDesc.Length)
        {
            offset = createLabel(splitedDesc[cnt], offset);
            cnt++;
        }

        for (; cnt < splitedDesc.Length; cnt++)
        {
            offset = createSeparator(offset);
            offset = createLabel(splitedDesc[cnt], offset);
        }

        _scrollView.ResetPosition();
    }

    private Vector2 createSeparator(Vector2 offset)
    {
        GameObject spriteGo = GameObject.Instantiate(_spriteDummy.gameObject) as GameObject;
        _descGos.Add(spriteGo);
        spriteGo.SetActive(true);
        spriteGo.transform.SetParent(_scrollView.transform, false);
        spriteGo.transform.localPosition = offset;
        BoxCollider collider = spriteGo.GetComponent<BoxCollider>();
        // The sprite is centred half its collider height below the offset, then the offset drops
        // by the full height, so the next item starts just under it.
        spriteGo.transform.SetLocalPosY(spriteGo.transform.localPosition.y - collider.size.y * 0.5f);
        offset.y -= collider.size.y;

        return offset;
    }

    private Vector2 createLabel(string text, Vector2 offset)
    {
        GameObject labelGo = GameObject.Instantiate(_labelDummy.gameObject) as GameObject;
        _descGos.Add(labelGo);
        labelGo.SetActive(true);
        labelGo.transform.SetParent(_scrollView.transform, false);
        labelGo.transform.localPosition = offset;

        UILabel uiLabel = labelGo.GetComponent<UILabel>();

        // グリッド
        UIGrid uiGrid = null;

        // 画像名リストを事前に作っておく
        List<string> sprites = new List<string>();
        // Names of every sprite in the icon's atlas; a token counts as an icon only if it matches
        // one of them.
        _iconDummy.atlas.spriteList.ForEach(
            delegate(UISpriteData spriteData)
            {
                sprites.Add(spriteData.name);
            }
        );

        // Splitting on both brackets yields the text outside brackets as tokens too, so "a[x]b"
        // gives "a", "x" and "b", and a plain word equal to a sprite name also matches.
        string[] returnTxt = text.Split(new char[]{ '[', ']' });
        foreach (string tag in returnTxt)
        {
            if (sprites.Contains(tag) == false)
            {
                continue;
            }

            // Replace removes every occurrence at once, but a repeated tag still appears again
            // among the tokens, so each occurrence adds its own icon.
            text = text.Replace("[" + tag + "]", string.Empty);

            if (uiGrid == null)
            {
                GameObject gridGo = GameObject.Instantiate(_gridDummy.gameObject) as GameObject;
                _descGos.Add(gridGo);
                gridGo.SetActive(true);
                gridGo.transform.SetParent(_scrollView.transform, false);
                uiGrid = gridGo.GetComponent<UIGrid>();
            }

            GameObject iconGo = GameObject.Instantiate(_iconDummy.gameObject) as GameObject;
            iconGo.SetActive(true);
            iconGo.transform.SetParent(uiGrid.transform, false);
            UISprite sprite = iconGo.GetComponent<UISprite>();
            sprite.spriteName = tag;
        }

        uiLabel.text = text;
        uiLabel.ResizeCollider();
        offset.y -= uiLabel.height;

        if (uiGrid != null)
        {
            uiGrid.Reposition();
            uiGrid.transform.localPosition = new Vector3(offset.x + uiGrid.cellWidth,
                offset.y - uiGrid.cellHeight * 0.5f);
            // The offset drops by whole grid rows, childCount / maxPerLine + 1 using integer
            // division: five icons at four per line give two rows.
            offset.y -= uiGrid.cellHeight * (uiGrid.transform.childCount / uiGrid.maxPerLine + 1);
        }

        return offset;
    }
}
