/*
 * XORs each character's two bytes with successive key values derived from seed, swaps them, and
 * interns the result.
 */
using System;
internal partial class Module {
    internal static string b(string encrypted, int seed) {
        char[] t = encrypted.ToCharArray();
        // checked throws OverflowException if seed pushes the sum past Int32.MaxValue.
        Int32 q = checked(343111903 + seed);
        int i = 0;
        while (i < t.Length)
        {
            short c = (short)t[i];
            byte low = (byte)(c & 255 ^ q++);
            byte high = (byte)(c >> 8 ^ q++);
            t[i] = (char)(low << 8 | high);
            i++;
        }

        return string.Intern(new string(t));
    }
}
