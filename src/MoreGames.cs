/*
 * Builds a more-games list and promo banners from a text asset and sprites, and switches between
 * the list panel and the quit panel. Start parses gameInfo into parallel title, description and
 * URL arrays. It then spawns one row per icon sprite, with alternating backgrounds, and wires each
 * row and banner button to open a URL. Sprites and parsed entries are matched by position, so
 * their orders must agree. Start switches to portrait, and CloseMoreGames returns to landscape.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MoreGames : MonoBehaviour {
	public Sprite[] icon_sprite;
	public Sprite[] big_sprite;
	public GameObject[] bigSpriteObj;
	public GameObject[] quitBigSpriteObj;
	/// <summary>
	/// Maps a banner number, parsed from the banner button's object name, to an index in the parsed
	/// URL list.
	/// </summary>
	public int[] specialIdx;
	// Image, item prefab
	public GameObject image;
	// Image parent
	public Transform parent;
	// 2d contents
	public TextAsset gameInfo;
	// moregame object
	public GameObject moreGameObj;
	// quitgame object
	public GameObject quitGameObj;

	private Image icon;
	private Text title;
	private Text des;
	private Button btn;

	private string[] moregame_titles;
	private string[] moregame_des;
	private string[] moregame_url;
	/// <summary>
	/// Number of rows built, equal to icon_sprite.Length.
	/// </summary>
	public static int count;
	public Sprite lan1;
	public Sprite lan2;
	static MoreGames _instance;
	bool isQuit_More;
	public static MoreGames Instance{
		get{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	void Start () {
		_instance = this;
		SetContents();

		count = icon_sprite.Length;
		// Row i reads title i and description i, so gameInfo needs at least as many valid entries
		// as there are icon sprites.
		for (int i = 0; i < count; i++) {
			GameObject go = Instantiate(image) as GameObject;
			if (i % 2 == 0) {
				go.GetComponent<Image>().sprite = lan1;
			}
			else {
				go.GetComponent<Image>().sprite = lan2;
			}
			go.transform.parent = parent;
			go.name = "Image" + i.ToString();
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.FindChild("Icon").GetComponent<Image>().sprite = icon_sprite[i];
			go.transform.FindChild("Title").GetComponent<Text>().text = moregame_titles[i];
			go.transform.FindChild("Des").GetComponent<Text>().text = moregame_des[i];

			btn = go.transform.FindChild("Button").GetComponent<Button>();
			// The row index is recovered by skipping the five-letter prefix of "Image<i>", so
			// Image3 opens URL 3.
			btn.onClick.AddListener(() => { ClickUrl(int.Parse(go.name.Substring(5))); });
		}

		if (bigSpriteObj != null) {
			for (int i = 0; i < bigSpriteObj.Length; i++) {
				bigSpriteObj[i].GetComponent<Image>().sprite = big_sprite[i];
			}
		}

		if (quitBigSpriteObj != null) {
			for (int i = 0; i < quitBigSpriteObj.Length; i++) {
				quitBigSpriteObj[i].GetComponent<Image>().sprite = big_sprite[i];
			}
		}
		
		for (int i = 0; i < bigSpriteObj.Length; i++) {
			Button bso = bigSpriteObj[i].GetComponent<Button>();  
			// Each banner's object name must parse as an integer, which ClickSpecialUrl looks up
			// in specialIdx.
			bso.onClick.AddListener(() => { ClickSpecialUrl(int.Parse(bso.name)); });
		}

		for (int i = 0; i < quitBigSpriteObj.Length; i++) {
			Button qbo = quitBigSpriteObj[i].GetComponent<Button>();
			qbo.onClick.AddListener(() => { ClickSpecialUrl(int.Parse(qbo.name)); });
		}
		
		HideAllObjs();

		// when the app's started, change to vertical
		Screen.orientation = ScreenOrientation.Portrait;

	}
	
	/// <summary>
	/// Entries are split on '|', and each needs at least three '\n'-separated lines: title,
	/// description and URL. Extra lines are ignored, empty entries are skipped, and shorter entries
	/// are logged and dropped. For example, "A\nfun\nurl-a|" yields one entry.
	/// </summary>
	public void SetContents()
	{
		List<string> _title = new List<string> ();
		List<string> _des = new List<string> ();
		List<string> _url = new List<string> ();

		string sContent = gameInfo.text;

		string[] entries = sContent.Split ('|');
		for(int i = 0;i<entries.Length;i++)
		{
			if(entries[i] != null &&entries[i] != string.Empty)
			{
				string[] lines = entries[i].Split ('\n');
				if(lines != null && lines.Length >= 3)
				{
					_title.Add(lines[0]);
					_des.Add (lines[1]);
					_url.Add (lines[2]);
				}
				else
				{
					Debug.LogError ("contents has error.");
				}
			}
			
		}

		moregame_titles = _title.ToArray ();
		moregame_des = _des.ToArray ();
		moregame_url = _url.ToArray ();

	}

	// 先隐藏全部要隐藏的物体
	public void HideAllObjs()
	{
		moreGameObj.SetActive (true);
		quitGameObj.SetActive (false);
	}
	// 显示菜单
	public void OpenMoreGame()
	{
		gameObject.SetActive (true);

		moreGameObj.SetActive (true);
		quitGameObj.SetActive (false);
	}
	// 从开始 显示应用商店
	public void OpenMoreGames()
	{
		isQuit_More = true;
		moreGameObj.SetActive (true);
		quitGameObj.SetActive (false);
		
	}
	// 从moregame界面 关闭  moregame
	public void CloseMoreGames()
	{
		gameObject.SetActive (false);
		// Closing the list restores landscape after Start forced portrait.
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	public void OpenQuitGame()
	{
		gameObject.SetActive(true);
		quitGameObj.SetActive (true);
		moreGameObj.SetActive (false);	
		
	}
	// 从退出界面，关闭  quit
	public void CloseQuitGame()
	{
		quitGameObj.SetActive (false);
	}

	// 共通方法: 共通化scenes之间，更多游戏item的跳转方式
	public void ClickUrl(int _idx)
	{
		Application.OpenURL (moregame_url[_idx]);
	}

	/// <summary>
	/// Two-step lookup: the banner number selects a specialIdx entry, which selects the URL. With
	/// specialIdx {4, 0}, _idx 1 opens URL 0.
	/// </summary>
	public void ClickSpecialUrl(int _idx)
	{
		int i = specialIdx [_idx];   
		Application.OpenURL (moregame_url[i]);
	}
	
	void Update ()
	{
		
	}
}
