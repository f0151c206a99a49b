/*
 * Drives a hero selection panel whose cards are filled from the facade and hero data tables and
 * from saved player prefs, using the card index as the hero id everywhere. Awake finds each card's
 * child widgets by name once and hooks its buttons; Start and each purchase then refresh every
 * card. A locked hero shows its price, colored by whether the player can afford it, and a buy
 * button; an unlocked hero shows a select button, or a selected marker when it is the current
 * hero. Buying deducts money, records the hero through the prefs manager, reports it and
 * refreshes; selecting saves the choice and swaps the two cards' markers directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanel_Heros : MonoBehaviour {

	[System.Serializable]
	public class THeroElems
	{
		public GameObject GO;
		[HideInInspector]
		public Text Name;
		[HideInInspector]
		public Text HPVal;
		[HideInInspector]
		public Transform ArmorICON;
		[HideInInspector]
		public Text ArmorVal;
		[HideInInspector]
		public Transform MasteryICON;
		[HideInInspector]
		public Transform ReasearchIcon;
		[HideInInspector]
		public Text GeniusDescr;
		[HideInInspector]
		public Image Icon;
		[HideInInspector]
		public Image Quality;
		[HideInInspector]
		public Image Locked;
		[HideInInspector]
		public Button TryBtn;
		[HideInInspector]
		public Text TryValue;
		[HideInInspector]
		public Image Selected;
		[HideInInspector]
		public Button SelectBtn;
		[HideInInspector]
		public Image[] Masterys = new Image[5];
		[HideInInspector]
		public Transform[] ReasearchTrans = new Transform[3];
		[HideInInspector]
		public Image[] ReasearchVals = new Image[3];
	}
	[SerializeField]
	protected UIPanel_MainMenu mainMenu;

	[SerializeField]
	protected THeroElems[] heroElems;
	[SerializeField]
	protected ScrollRect heroView;
	[SerializeField]
	protected Button btnClose;

	private void Awake()
	{
		doFillAllHeros();
		btnClose.onClick.AddListener( OnBtnClose );
	}

	private void Start()
	{
		RefreshAllHeros();
		// A value of 1 scrolls the list to its top.
		heroView.verticalNormalizedPosition = 1f ;
	}

	public void RefreshAllHeros()
	{
		int heroCount = Singleton<TDataTable_FacadeInfo>.Instance.GetMaxCount();
		int heroMax = heroElems.Length;
        // E.g. 8 table entries and 6 cards show all 6 cards; 4 entries and 6 cards show cards 0 to
        // 3 and hide 4 and 5.
        heroCount = Mathf.Min(heroCount, heroMax);

		for( int index = 0; index < heroCount; index++ )
		{
			heroElems[index].GO.SetActive( true );
			doUpdateHeroCard( index );
		}
		for( int index = heroCount; index < heroMax; index++ )
		{
			heroElems[index].GO.SetActive( false );
		}
	}

	protected void doFillAllHeros()
	{
		int count = heroElems.Length;
		for( int index = 0; index < count; index++ )
		{
			doFillHeroCard( index );
		}
	}
	protected void doFillHeroCard( int id )
	{
		THeroElems currcard = heroElems[id];
		// The 'as' casts leave a field null when the found object is not of that component type.
		currcard.Name 	= currcard.GO.transform.FindChildByRecursive("Name" , "Text") as Text;
		currcard.HPVal 	= currcard.GO.transform.FindChildByRecursive("HPVal", "Text") as Text;

		currcard.Icon 	= currcard.GO.transform.FindChildByRecursive("HeroIcon", "Image") as Image;
		currcard.Quality= currcard.GO.transform.FindChildByRecursive("Quality", "Image") as Image;
		currcard.Locked = currcard.GO.transform.FindChildByRecursive("Locked", "Image") as Image;
		currcard.TryBtn = currcard.GO.transform.FindChildByRecursive("TryBtn", "Button") as Button;
		currcard.TryValue = currcard.TryBtn.transform.FindChildByRecursive("TryValue", "Text") as Text;
		// id is a parameter of this call, so each card's lambda keeps its own index.
		currcard.TryBtn.onClick.AddListener(()=>{ OnHeroTryBuy(id); });
		currcard.Selected = currcard.GO.transform.FindChildByRecursive("Selected", "Image") as Image;
		currcard.SelectBtn = currcard.GO.transform.FindChildByRecursive("SelectBtn", "Button") as Button;
		currcard.SelectBtn.onClick.AddListener(()=>{ OnHeroSelect(id); });


		currcard.ArmorICON 	= currcard.GO.transform.FindChildByRecursive("ARMORIcon");
		currcard.ArmorVal 	= currcard.ArmorICON.FindChildByRecursive("ARMORVal", "Text") as Text;

		currcard.ReasearchIcon = currcard.GO.transform.FindChildByRecursive("REASEARCHIcon");
		// The research container is forced active so its slots can be found, while each slot is
		// hidden; doUpdateHeroCard later decides what shows.
		currcard.ReasearchIcon.gameObject.SetActive(true);
		for( int index = 0; index < currcard.ReasearchTrans.Length; index++ )
		{
			currcard.ReasearchTrans[index] = currcard.ReasearchIcon.FindChildByRecursive("REASEARCHVal_" + index.ToString());
			// A missing slot leaves both arrays null at that index.
			if( null != currcard.ReasearchTrans[index] )
			{
				currcard.ReasearchVals[index] = currcard.ReasearchTrans[index].FindChildByRecursive("Value", "Image") as Image;
				currcard.ReasearchTrans[index].gameObject.SetActive(false);
			}
		}

		currcard.MasteryICON= currcard.GO.transform.FindChildByRecursive("MASTERYIcon");
		// Order here defines the mastery index that doUpdateHeroCard uses to pick an icon.
		if( null != currcard.MasteryICON )
		{
			currcard.Masterys[0] = currcard.MasteryICON.FindChildByRecursive("Fist", "Image") as Image;
			currcard.Masterys[1] = currcard.MasteryICON.FindChildByRecursive("Bomb", "Image") as Image;
			currcard.Masterys[2] = currcard.MasteryICON.FindChildByRecursive("Gun", "Image") as Image;
			currcard.Masterys[3] = currcard.MasteryICON.FindChildByRecursive("Bow", "Image") as Image;
			currcard.Masterys[4] = currcard.MasteryICON.FindChildByRecursive("Staff", "Image") as Image;
		}

		currcard.GeniusDescr= currcard.GO.transform.FindChildByRecursive("GeniusDescr", "Text") as Text;

		// Outside the US and China localizations the description font is shrunk by 4 once, since
		// this runs only from Awake.
		if( !XLocalization.IsUS && !XLocalization.IsChina )
		{
			currcard.GeniusDescr.fontSize -= 4;
		}
	}

	protected void doUpdateHeroCard( int id )
	{
		// The same id indexes the prefs, the facade table and the hero table.
		bool heroLocked = Singleton<PlayerPrefsManager>.Instance.IsHeroLocked( id );
		TDataTable_FacadeInfo.TDataElem facadeData = Singleton<TDataTable_FacadeInfo>.Instance.GetDB( id );
		TDataTable_Heros.TDataElem heroData = Singleton<TDataTable_Heros>.Instance.GetDB( id );
		THeroElems currcard = heroElems[id];
		currcard.Name.text = XLocalization.Get(facadeData.Descrs);
		// With an empty facade name, the icon keeps whatever override sprite it had.
		if( 0 < facadeData.Name.Length )
		{
			currcard.Icon.overrideSprite = Resources.Load<Sprite>( Singleton<TDataTable_FacadeInfo>.Instance.GetIconPath( id ) );
		}
		int customHP = heroData.Health;
		// Health is shown in hundredths rounded up, e.g. 250 shows 3 and 200 shows 2.
		currcard.HPVal.text = Mathf.CeilToInt( customHP * 0.01f ).ToString();

		int customArmor = heroData.Armor;
		// The armor icon shows only for a positive armor value.
		currcard.ArmorICON.gameObject.SetActive( 0 < customArmor );
		if( 0 < customArmor )
		{
			currcard.ArmorVal.text = customArmor.ToString();
		}

		currcard.Quality.color = getQualityColor( facadeData.Quality );

		string skillStr = string.Empty;
		currcard.MasteryICON.gameObject.SetActive( true );
		for( int index = 0; index < currcard.Masterys.Length; index++ ) // 先全部关了
			currcard.Masterys[index].gameObject.SetActive( false );
		int customMastery = Singleton<TDataTable_Heros>.Instance.GetWeaponMasterys( id );
		// A negative value means no mastery; otherwise its localized name becomes the description
		// text unless a genius modifier replaces it below.
		if( 0 <= customMastery )
		{ // 再开启有对应的
			currcard.Masterys[ customMastery ].gameObject.SetActive( true );
			skillStr = XLocalization.Get("MASTERY_" + customMastery.ToString() );
		}
		else
		{	// 没有，隐藏
			currcard.MasteryICON.gameObject.SetActive( false );
		}

		// Both are hidden first and shown again only when a research icon or description text is
		// found.
		currcard.ReasearchIcon.gameObject.SetActive( false );
		currcard.GeniusDescr.gameObject.SetActive( false );

		for( int index= 0; index < heroData.ReaseachModifs.Length; index++ )
		{
			// Non-positive research ids are skipped, and ids whose icon name is empty show
			// nothing.
			if( 0 < heroData.ReaseachModifs[index] )
			{
				int reaseachId = heroData.ReaseachModifs[index];
				string reaseachIconName = Singleton<TDataTable_Reasearch>.Instance.GetIcon( reaseachId );
				if( 0 < reaseachIconName.Length )
				{
					currcard.ReasearchIcon.gameObject.SetActive( true );
					currcard.ReasearchVals[index].overrideSprite = Resources.Load<Sprite>( "Icons/" + reaseachIconName );
					currcard.ReasearchTrans[index].gameObject.SetActive( true );
				}
			}
		}

		if( 0 < heroData.GeniusModif )
		{
			int geniusId = heroData.GeniusModif;
			// The genius text replaces the mastery text, using the enum member's name as the
			// localization key.
			skillStr = XLocalization.Get( ((EREASEARCH_UPGRADE)geniusId).ToString() );
		}
		if( 0 < skillStr.Length )
		{
			currcard.GeniusDescr.gameObject.SetActive( true );
			currcard.GeniusDescr.text = skillStr;
		}

		if( heroLocked )
		{
			currcard.Locked.gameObject.SetActive( true );
			currcard.TryBtn.gameObject.SetActive( true );
			currcard.TryValue.text = facadeData.UnlockValue.ToString();
			// The price turns red when saved money is below the unlock value.
			if( facadeData.UnlockValue <= Singleton<PlayerPrefsManager>.Instance.PlayerMoney )
			{
				currcard.TryValue.color = Color.white;
			}
			else
			{
				currcard.TryValue.color = Color.red;
			}
			currcard.Selected.gameObject.SetActive( false );
			currcard.SelectBtn.gameObject.SetActive( false );
		}
		else
		{
			currcard.Locked.gameObject.SetActive( false );
			currcard.TryBtn.gameObject.SetActive( false );
			currcard.Selected.gameObject.SetActive( false );
			currcard.SelectBtn.gameObject.SetActive( true );
			// An unlocked card shows its select button unless it is the saved current hero.
			if( Singleton<PlayerPrefsManager>.Instance.HeroUsed == id )
			{
				currcard.Selected.gameObject.SetActive( true );
				currcard.SelectBtn.gameObject.SetActive( false );
			}
		}
	}
	protected Color32 getQualityColor( int quality )
	{
		Color32 qualityColor = Color.white;
		switch( quality )
		{
		case 1:	qualityColor = new Color32( 0, 0, 255, 128 ); break;
		case 2:	qualityColor = new Color32( 255, 0, 255, 128 ); break;
		case 3:	qualityColor = new Color32( 236, 139, 50, 255 ); break;
		default:break;
		}
		return qualityColor;
	}

	public void OnHeroTryBuy( int id )
	{
		MonoSingleton<AudioManager>.Instance.PlayBtnClick();

		TDataTable_FacadeInfo.TDataElem facadeData = Singleton<TDataTable_FacadeInfo>.Instance.GetDB( id );
		int currGold = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
		// With too little money, nothing happens beyond the click sound; otherwise money is
		// deducted, the hero is recorded, saved money is updated, and all cards are refreshed so
		// that other prices are recolored against the new balance.
		if( facadeData.UnlockValue <= currGold )
		{
			currGold	-= facadeData.UnlockValue;
			Singleton<PlayerPrefsManager>.Instance.SetHeroLocked( id );
			Singleton<PlayerPrefsManager>.Instance.SetMoneys( currGold );
			Singleton<GameAnalyticsReport>.Instance.doReport_HeroBuy( id, facadeData.Name );
			RefreshAllHeros();
			mainMenu.UpdateMoney();
		}
	}
	public void OnHeroSelect( int id )
	{
		MonoSingleton<AudioManager>.Instance.PlayBtnClick();
		int prevHero = Singleton<PlayerPrefsManager>.Instance.HeroUsed;
		// A negative saved hero means none was selected, so no previous card is reset; the swap is
		// done on the two cards only, without a full refresh.
		if( 0 <= prevHero )
		{
			heroElems[prevHero].Selected.gameObject.SetActive( false );
			heroElems[prevHero].SelectBtn.gameObject.SetActive( true );
		}
		Singleton<PlayerPrefsManager>.Instance.SetHeroUsed( id );
		heroElems[id].Selected.gameObject.SetActive( true );
		heroElems[id].SelectBtn.gameObject.SetActive( false );
		TDataTable_FacadeInfo.TDataElem facadeData = Singleton<TDataTable_FacadeInfo>.Instance.GetDB( id );
		Singleton<GameAnalyticsReport>.Instance.doReport_HeroUsed( id, facadeData.Name );
		mainMenu.UpdateSkinBtn();
	}
	public void OnBtnClose()
	{
		MonoSingleton<AudioManager>.Instance.PlayBtnClick();
		gameObject.SetActive( false );
	}
}
