/*
 * Plain data for a recipe: its own definition id, the id of the item it makes, and the reagent
 * types and quantities it needs.
 */
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._OutGame
{
    public class Recipe  
    {
        public string RecipeDefId { get; set; }
        public string ItemDefId { get; set; }

        public List<RecipeIngredient> Ingredients;
    }

    public class RecipeIngredient
    {
        public ReagentType ReagentType;
        public int Quantity;
    }
}
