/*
 * Describes the inventory expander as a shop product. Its id and its description key are fixed
 * strings, and its name is localized. Its cash price is looked up by the purchase manager's
 * next-page product id. It has no proficiency tier, so asking for one logs an error and returns
 * Tier0.
 */
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

public class InventoryPage : IOutGameShopProduct
{
	public string GetProductDefID()
	{
		return "InventoryExpander";
	}

	public string GetProductName()
	{
		return LanguageManager.GetLocalizedString(LocalizationKey.INVENTORY_EXPANDER);
	}

	public string GetProductDescription()
	{
		return "INVENTORY_EXPANDER_DESCRIPTION";
	}

	public EquipmentItemProficiencyTier GetProficiencyTier()
	{
		Debug.LogError("Inventory page does not have ProficiencyTier!");
		return EquipmentItemProficiencyTier.Tier0;
	}

	public string GetCashPrice()
	{
		return PersistentSingleton<InAppPurchaseManager>.instance.GetPrice(PersistentSingleton<InAppPurchaseManager>.instance.nextPageProductId);
	}

	string GetGamePrice()
	{
		return PersistentSingleton<InAppPurchaseManager>.instance.GetReagents(PersistentSingleton<InAppPurchaseManager>.instance.InventoryPageHardcodedID);
	}

	public Vector2 Size { get; private set; }
}
