/*
 * Returns a random display name from a fixed static list, passed through Fa.faConvert before it is
 * returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NameGenerator : MonoBehaviour
{
    private static List<string> names = new List<string>()
    {
          "hosein1","reza","reza123","ali","ashkan1374","ahmad14","aiiidin","majid","mahdi32","mammad","bahram11",
          "alirezaaa","daryoosh","darya","farnoosh","moshi888","alikafan96","rezaRPG","nightowl","mahmoodjoon","palangesoorati","palang","silverfox"
        ,"snake","capitan","akbarAgha","milad9842","(matin)","bluefalcon","korosh1986","nargess","aylen","moriiiii","mmahdi","greenriver","mr.amirhosein","AJDAR","sajjad24","Sunny.90","firooze2020","amin137"
    };

    public static string GenerateName()
    {
        // Integer Random.Range excludes its upper bound, so names.Count yields any index from 0 to
        // the last entry.
        return System.Collections.Fa.faConvert(names[UnityEngine.Random.Range(0, names.Count)]);
    }
}
