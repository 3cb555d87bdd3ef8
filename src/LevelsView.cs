/*
 * Shows a level-select grid. On show, the list gets one item per level up to maxLevel. Each item
 * shows its 1-based number, is grayed when it lies beyond playerLevel, and shows up to three stars
 * from GetLevelStar. Clicking an item that is not grayed starts that level through MyGameManager
 * and hides the window. The back button returns to MainView.
 */
using UnityEngine;
using FairyGUI;
using FUIFramework;
using Util;

public class LevelsView : UiBase {

	public override string WinName
	{
		get { return "LevelsView"; }
	}
	public override string PanelName
	{
		get { return "MainPanel"; }
	}
	/// <summary>
	/// Cached in OnInit; OnShown and OnClickItem both read it, so OnInit must run before either of
	/// them.
	/// </summary>
	GList list;
	protected override void OnInit()
	{
		base.OnInit();
		UiObjs["btnBack"].asButton.onClick.Add(OnBack);
		UiObjs["btnLastSection"].asButton.onClick.Add(OnLast);
		UiObjs["btnNextSection"].asButton.onClick.Add(OnNext);
		list = UiObjs["list"].asList;
		list.onClickItem.Add(OnClickItem);
		// The renderer is set here, before OnShown assigns numItems, so every item is drawn
		// through OnItemRenderer.
		list.itemRenderer = OnItemRenderer;
	}
	void OnItemRenderer(int index, GObject item)
	{
		// The list index is 0-based and levels are 1-based, so index 0 asks for the stars of level
		// 1.
		int star = Singleton<MyGameInfo>.Instance.GetLevelStar(index + 1);
		item.asCom.GetChild("txtLevel").asTextField.text = (index + 1).ToString();
		// The 0-based index is compared with playerLevel: with playerLevel 2, items 0 to 2 (levels
		// 1 to 3) are active and index 3 onward is grayed.
		if (index > Singleton<MyGameInfo>.Instance.playerLevel)
		{
			item.asCom.GetChild("n0").asImage.grayed = true;
		}
		else
		{
			item.asCom.GetChild("n0").asImage.grayed = false;
		}
		// i runs from 1 to 3 for star1 to star3. With star = 2, star1 and star2 show and star3
		// hides; a value of 0 or below hides all three.
		for (int i = 1; i < 4; i++)
		{
			if (i <= star)
			{
				item.asCom.GetChild("star" + i).asImage.visible = true;
			}
			else
			{
				item.asCom.GetChild("star" + i).asImage.visible = false;
			}
		}
	}
	void OnClickItem(EventContext context)
	{
		GComponent comp = (GComponent)context.data;
		// The clicked item's child index is used as the 0-based level, with the same lock test as
		// the renderer, so clicks on grayed items do nothing.
		int index = list.GetChildIndex(comp);
		if (index > Singleton<MyGameInfo>.Instance.playerLevel)
		{
			return;
		}
		Singleton<MyGameManager>.Instance.GoToLevel(index + 1);
		DoHideAnimation();
	}
	void OnNext(EventContext context)
	{

	}
	void OnLast(EventContext context)
	{

	}
	void OnBack(EventContext context)
	{
		Singleton<UiManager>.Instance.ShowWind("MainView");
		DoHideAnimation();
	}
	protected override void OnShown()
	{
		base.OnShown();
		list.numItems = Singleton<MyGameInfo>.Instance.maxLevel;
		UiObjs["btnLastSection"].asButton.grayed = true;
		UiObjs["btnNextSection"].asButton.grayed = true;
		// The denominator allows three stars per level: with maxLevel 10 the text reads
		// "total/30".
		UiObjs["txtStars"].asTextField.text = Singleton<MyGameInfo>.Instance.AllGetStars + "/" + Singleton<MyGameInfo>.Instance.maxLevel * 3;
	}
	protected override void OnHide()
	{
		base.OnHide();
	}
}
