// Stand-in for the Prime31 plug-ins: analytics (logs the event), the store review prompt and page
// (kept as a count), and the store: its menu flag and the billing answer, which is always "not
// purchased"; only a test's own call (internal, visible to the tests) can set a product purchased.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void logEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("analytics " + eventName + (parameters == null ? string.Empty : " " + string.Join(",", parameters)));
        }
    }

    public static class EtceteraAndroid
    {
        public static int reviewPrompts;
        public static int reviewPagesOpened;

        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isCustomLayout)
        {
            reviewPrompts++;
            Debug.Log("review prompt: " + title + " " + message);
        }

        public static void openReviewPageInPlayStore(bool openInBrowser)
        {
            reviewPagesOpened++;
            Debug.Log("review page opened");
        }
    }

    public static class StoreKitManager
    {
        public static bool showingMenu;
        static HashSet<string> purchased = new HashSet<string>();

        public static bool isProductPurchased(string productIdentifier)
        {
            return purchased.Contains(productIdentifier);
        }

        internal static void setPurchased(string productIdentifier)
        {
            purchased.Add(productIdentifier);
        }

        internal static void reset()
        {
            purchased.Clear();
            showingMenu = false;
            EtceteraAndroid.reviewPrompts = 0;
            EtceteraAndroid.reviewPagesOpened = 0;
        }
    }
}
