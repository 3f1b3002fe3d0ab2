/*
 * Item model for one part of a skin (body, head, face or weapon). It ties the part to a skin id,
 * optional sounds and a default flag, and a helper names the skeleton slot for each part.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SkinModificationModel : ItemModel
{
    public static readonly string Path = "Items.SkinModification";
    [JsonProperty]
    public string SkinID = string.Empty;
    [JsonProperty]
    public Elements Element;
    [JsonProperty]
    public bool IsDefault;
    [JsonProperty]
    public List<string> SkinSounds = new List<string>();

    public enum Elements
    {
        None,
        Body,
        Head,
        Face,
        Weapon
    }

    public SkinModificationModel()
    {
    
    }

    public SkinModificationModel(string itemName) : base(itemName)
    {
    }

    public override string GetDefaultLocalizationID()
    {
        string[] pathElements = GetFullPath().Split('.');
        // The id keeps only the third segment and the last segment of the full path. For example,
        // a path a.b.c.d gives the prefix, this type's Path, then ".c.d". The full path needs at
        // least three segments.
        return LocalizationManager.ID_Prefix_Text + SkinModificationModel.Path + '.' + pathElements[2] + '.' + pathElements[pathElements.Length - 1];
    }
}

public static class ElementsExtentions
{
    public static string SkeletonSlotName(this SkinModificationModel.Elements e)
    {
        // For example, Body gives "body_bone_slot".
        return e.ToString().ToLower() + "_bone_slot";
    }
}
