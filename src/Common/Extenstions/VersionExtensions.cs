/*
 * Compares two dotted version strings part by part and returns -1, 0 or 1. The comparison ignores
 * case, and both inputs must be non-null, because ToLower is called on them.
 */
namespace SharedKernel.Common.Extenstions
{
    public static class VersionExtensions
    {
        public static int CompareVersionStrings(string v1, string v2)
        {
            int comparisonResult = -1000;

            v1 = v1.ToLower();
            v2 = v2.ToLower();

            if (v1 == v2)
            {
                return 0;
            }

            string[] v1Parts = v1.Split('.');
            string[] v2Parts = v2.Split('.');

            for (int i = 0; i < v1Parts.Length; i++)
            {

                if (v2Parts.Length < (i + 1))
                {
                    break;
                }

                string v1Part = v1Parts[i];
                string v2Part = v2Parts[i];

                bool v1IsInt = int.TryParse(v1Part, out int v1Int);
                bool v2IsInt = int.TryParse(v2Part, out int v2Int);

                // Two numeric parts are left-padded with zeros to equal length so that ordinal
                // comparison orders them numerically. For example, "1.9" against "1.10" compares
                // "09" with "10" and returns -1. Non-numeric parts compare ordinally as written.
                if (v1IsInt && v2IsInt)
                {
                    while (v1Part.Length < v2Part.Length)
                    {
                        v1Part = "0" + v1Part;
                    }
                    while (v2Part.Length < v1Part.Length)
                    {
                        v2Part = "0" + v2Part;
                    }
                }

                comparisonResult = String.Compare(v1Part, v2Part, StringComparison.Ordinal);
                if (comparisonResult != 0)
                {                    
                    break;
                }

            }

            // When all shared parts match, the string with more parts is greater, so "1.2.0" is
            // greater than "1.2".
            if (comparisonResult == 0)
            {
                if (v1Parts.Length > v2Parts.Length)
                {
                    comparisonResult = 1;
                }
                else if (v2Parts.Length > v1Parts.Length)
                {
                    comparisonResult = -1;
                }
                
            }

            if (comparisonResult == 0 || comparisonResult == -1000)
            {
                return comparisonResult;
            }

            // String.Compare can return any negative or positive value, so the result is reduced
            // to 1 or -1.
            return comparisonResult >= 0 ? 1 : -1;

        }


    }
}
