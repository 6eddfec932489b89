/*
 * Defines the puzzle's piece and block kinds and maps each to a sprite name used by
 * ItemChessController.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxlaTia
{
    public enum Entity
    {   
        None=0,
        OneFood, 
        TwoFood, 
        ThreeFood, 
        FourFood,
        RedFire
    }

    public enum Block
    {
        Black, 
        White, 
        Yellow
    }

    public static class SpriteDictionary
    {
        /// <summary>
        /// Every Entity value has an entry; None maps to an empty string, which the controller
        /// caches for an empty cell.
        /// </summary>
        private static Dictionary<Entity, string> entity2Name = new Dictionary<Entity, string>()
        {
            {Entity.OneFood,"Marshmallow" },
            {Entity.TwoFood,"Sausage" },
            {Entity.ThreeFood,"Rib" },
            {Entity.FourFood,"Chickens" },
            {Entity.RedFire,"Fire" },
            {Entity.None,"" },
        };

        private static Dictionary<Block, string> block2Name = new Dictionary<Block, string>()
        {
            {Block.Black,"BlueBack" },
            {Block.White,"EmptyFrame" },
            {Block.Yellow,"CommonBack" },
        };

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a value with no entry, such as an
        /// int cast to Entity.
        /// </summary>
        public static string GetEntity(Entity entity)
        {
            return entity2Name[entity];
        }

        public static string GetBlock(Block block)
        {
            return block2Name[block];
        }
    }
}
