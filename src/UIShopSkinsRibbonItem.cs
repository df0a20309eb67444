/*
 * Pairs a shop product with the kind of entry it is, such as weapon, armor, champion stats, lore
 * or basic skin.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._GUI._Daikon.Menu.Shop.Page.ItemPreBestia;
using UnityEngine;

public class UIShopSkinsRibbonItem
{
	public IOutGameShopProduct Product { get; private set; }
	public TypeOfItem ItemType { get; private set; }

	public UIShopSkinsRibbonItem(IOutGameShopProduct product, TypeOfItem itemType)
	{
		Product = product;
		ItemType = itemType;
	}

	public enum TypeOfItem
	{
		Weapon,
		Armor,
		ChampionStats,
		ChampionLore,
		BasicSkin
	}
}
