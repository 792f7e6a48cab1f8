// Stand-in for the Prime31 plugins: the Android web view (records the URLs it is asked to show) and their namespaces.
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static readonly List<string> ShownWebViews = new List<string>();

        public static void showWebView(string url)
        {
            ShownWebViews.Add(url);
        }
    }
}

namespace P31RestKit
{
    // Only named by using directives.
    static class Namespace
    {
    }
}

namespace P31.Ad
{
    // Only named by using directives.
    static class Namespace
    {
    }
}
