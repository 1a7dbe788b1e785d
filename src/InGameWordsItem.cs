/*
 * Holds the bullet-screen table id that InGameWordsPanel assigns to each word button.
 */
using UnityEngine;

public class InGameWordsItem : MonoBehaviour {

    public int id { get; set; } 
}
