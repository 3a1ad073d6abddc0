/*
 * Copies a note array into a list, dropping the null entries that mark bar ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnockChecker : MonoBehaviour
{
    private List<NoteItem> originData;

    private List<NoteItem> openList;
    private List<NoteItem> closeList;


    public void Init(NoteItem[] data)
    {
        originData = new List<NoteItem>();
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] != null)
            {
                originData.Add(data[i]);
            }
        }
    }
}
