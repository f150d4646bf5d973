/// <summary>
/// The chosen character and armour, kept between the armour shop (Player_setup) and the duel
/// (Duel_Ctrl). The armour values index Items; the F_ flags tell which slots are dressed.
/// </summary>
public static class Duel_init
{
    public static int PL_Num;
    public static int Separ;
    public static int Neyze;
    public static int Zereh;
    public static bool F_Separ;
    public static bool F_Neyze;
    public static bool F_Zereh;
}
