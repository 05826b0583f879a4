/*
 * Shows one shared indicator while any owner wants it. It logs on only when the first owner is
 * added and off only when the last is removed, so a repeated Show or Hide from the same owner
 * changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndicatorManager : MonoBehaviour
{
    public static IndicatorManager instance = null;

    //誰かが表示を求めている間は表示したまま
    private HashSet<GameObject> owners = new HashSet<GameObject>();

    void Awake()
    {
        instance = this;
    }

    public void Show(GameObject owner)
    {
        if(owners.Add(owner) && owners.Count == 1)
        {
            Debug.Log("Indicator: on");
        }
    }

    public void Hide(GameObject owner)
    {
        if(owners.Remove(owner) && owners.Count == 0)
        {
            Debug.Log("Indicator: off");
        }
    }
}
