/*
 * On start, a build item caches its SceneObject and, if it has a DropInfo, replaces that drop list
 * with one entry of its own SceneObject at count one, so it drops exactly itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildItem : MonoBehaviour {

	public enum TypeItemBuild
    {
        block = 0,
        item = 1,
        roof = 2
    }

    public TypeItemBuild type;
    public float addAngle = 0;
    public DropInfo dropInfo;
    public SceneObject so;
    public MeshRenderer mesh;

    void Start()
    {
        so = GetComponent<SceneObject>();
        if (GetComponent<DropInfo>() != null)
        {
            dropInfo = GetComponent<DropInfo>();
            dropInfo.dropList = new List<DropInfo.DropInfoCount>();
            dropInfo.dropList.Add(new DropInfo.DropInfoCount(so, 1));
        }
    }

}
