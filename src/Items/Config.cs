/*
 * Holds one shared setting, the backpack row count of 4, as a writable static field.
 */
using UnityEngine;

namespace Items
{
    public class Config
    {
        public static int BACKPACK_ROW_NUMBER = 4;
    }
}
