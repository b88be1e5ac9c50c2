/*
 * Turns a licence code stored in the current user's registry into one of the level constants.
 * OnlineCoupon compares the result with these fields to decide whether to add its promotional
 * text.
 */
namespace valtavex
{
    using Microsoft.Win32;

    class ClsLic
    {
        public int LIC_REST = 0;
        public int LIC_TRIAL = 29000;
        public int LIC_FREE = 30000;
        public int LIC_STD = 40000;
        public int LIC_PRO = 50000;

        public ClsLic()
        {
        }

        public int getLicType()
        {
            RegistryKey regKey1 =
                Registry.CurrentUser;
            RegistryKey regKey2 =
                regKey1.OpenSubKey(@"Software\selvivex\stapo");

            // Any nonzero code below LIC_FREE counts as trial, negatives included. For example,
            // 12345 gives 29000, while 30000, 40000 and 50000 pass through unchanged and any other
            // code, such as 35000, gives -1.
            int value = (int)regKey2.GetValue("value");
            if (value == 0)
            {
                return LIC_REST;
            }
            else if (value < LIC_FREE)
            {
                return LIC_TRIAL;
            }
            else if (value == LIC_FREE)
            {
                return LIC_FREE;
            }
            else if (value == LIC_STD)
            {
                return LIC_STD;
            }
            else if (value == LIC_PRO)
            {
                return LIC_PRO;
            }
            else
            {
                return -1;
            }
        }
    }
}
