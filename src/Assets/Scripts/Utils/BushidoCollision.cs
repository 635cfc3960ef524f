/*
 * Layer masks built once from layer names and combined with bitwise OR, for use in physics queries
 * such as raycasts.
 */
using UnityEngine;

public static class BushidoCollision
{
    public static readonly int DefaultLayer = LayerMask.GetMask("Default");
    public static readonly int GroundLayer = LayerMask.GetMask("Ground");
    public static readonly int WaterLayer = LayerMask.GetMask("Water");
    public static readonly int PlayerLayer = LayerMask.GetMask("Player");
    /// <summary>
    /// A single mask covering three layers, Character, Enemy and NPC.
    /// </summary>
    public static readonly int CharacterLayer = LayerMask.GetMask("Character", "Enemy", "NPC");
    public static readonly int AllCharactersLayer = PlayerLayer | CharacterLayer;
    public static readonly int ClickableInvisibleLayer = LayerMask.GetMask("ClickableInvisible");
    public static readonly int ArrowCheckpointLayer = LayerMask.GetMask("ArrowCheckpoint");
    public static readonly int BlockSightExceptGroundLayers = LayerMask.GetMask("Default", "HardObject");
    /// <summary>
    /// Default, HardObject and Ground, the same as BlockSightExceptGroundLayers plus the Ground
    /// bit.
    /// </summary>
    public static readonly int BlockSightLayers = BlockSightExceptGroundLayers | GroundLayer;
    /// <summary>
    /// Covers Default, Ground, Water, HardObject, SmartObject and the three character layers.
    /// Player, ClickableInvisible and ArrowCheckpoint are left out.
    /// </summary>
    public static readonly int TappableLayers = DefaultLayer | GroundLayer | WaterLayer | CharacterLayer | LayerMask.GetMask("HardObject", "SmartObject");
}
