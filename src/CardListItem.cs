/*
 * Plain data holder that pairs a card id with an image name.
 */
using UnityEngine;

public class CardListItem  {

    public int card_id;
    public string image_name = string.Empty;
}
