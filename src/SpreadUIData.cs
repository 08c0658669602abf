/*
 * Serializable containers: SpreadUIData holds a list of SpreadUINode entries, each four strings,
 * in a form JsonUtility can fill from JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;
[System.Serializable]
public class SpreadUIData
{
    /// <summary>
    /// UI节点名字列表
    /// </summary>
    public List<SpreadUINode> SpreadUIList;
}
[System.Serializable]
public class SpreadUINode
{
    public string Name;
    public string GlobalName;
    public string Packname;
    public string Sprite;


}
