/*
 * Declares a MonoBehaviour component whose Awake does no work.
 */
using UnityEngine;

public class GamePlayerPanel : MonoBehaviour
{
    private void Awake()
    {

    }
}
