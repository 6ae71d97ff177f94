/*
 * Passes numFlag to GameMenu's ClickFlag from OnUp unless close is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagClick : MonoBehaviour
{
    public int numFlag;
    public bool close;
    public void OnUp()
    {
        if (!close)
        GameMenu.instance.ClickFlag(numFlag);
    }
}
