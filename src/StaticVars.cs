/*
 * Holds static state that lasts across scene loads: whose turn it is, both scores, and fixed local
 * positions for the launched body.
 */
using UnityEngine;

public static class StaticVars
{
    public static bool intro = true;
    public static bool Player1 = true;
    public static Vector3 MorQ_Pos = new Vector3(-0.5727563f, 8.124657f, 1.577529f);
    public static Vector3 MorQ_Par_P1 = new Vector3(3.86f, -4f, 0.4f);
    public static Vector3 MorQ_Par_P2 = new Vector3(-3.86f, -4f, 0.4f);
    public static int Score1 = 0;
    public static int Score2 = 0;
}
