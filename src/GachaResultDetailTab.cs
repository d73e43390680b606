/*
 * Shows one drawn reward in the CardDetail view, casting it to MCard when it is one and otherwise
 * to MBuildupMaterial.
 */
using UnityEngine;


public class GachaResultDetailTab : MonoBehaviour
{
    public CardDetail cardDetail;

    public void Awake()
    {
    }

    public void setup(ICardModel entity, bool is_new)
    {
        if (entity is MCard)
        {
            this.cardDetail.setItem((MCard)entity, is_new);
        }
        else
        {
            this.cardDetail.setItem((MBuildupMaterial)entity, is_new);
        }
    }
}
