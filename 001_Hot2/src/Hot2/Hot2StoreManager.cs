/*
 * Opens the store details page, either for this app's own identifier or for an identifier passed
 * in.
 */
using UnityEngine;

namespace Hot2
{
    public class Hot2StoreManager
    {
        /// <summary>
        /// 进入应用市场
        /// </summary>
        public static void GotoPlayStore()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        }
        public static  void GotoFamilyPlayStore(string name, string identifier)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + identifier);
        }

    }
}
