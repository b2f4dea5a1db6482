// Stand-in for the off-line-programming framework's helpers (TxEuOlpUtil): misc, math and the
// description attribute. Not the framework's code: written from their callers in src/.
using System;
using System.Globalization;

namespace TxEuOlpUtil
{
    public class COlpUtilMisc
    {
        //=========================
        //! The number that ends a name, e.g. "uframe3" gives 3; -1 when it ends with no digit
        public static int GetTrailingNumber(string sName)
        {
            int iStart = sName.Length;
            while (iStart > 0 && Char.IsDigit(sName[iStart - 1]))
            {
                iStart--;
            }
            return iStart == sName.Length ? -1 : Int32.Parse(sName.Substring(iStart), CultureInfo.InvariantCulture);
        }

        public static string DoubleToString(double dValue)
        {
            return dValue.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class COlpUtilMath
    {
        public static double DegToRad(double dDegrees)
        {
            return dDegrees * Math.PI / 180.0;
        }
    }

    //=========================
    //! Display text of an enum value
    [AttributeUsage(AttributeTargets.Field)]
    public class COlpUtilDescription : Attribute
    {
        public COlpUtilDescription(string sDescription)
        {
        }
    }
}
