/*
 * Turns an int into a fixed eight-character base-62 string and back. The value is XORed with a
 * constant key, written as unsigned base 62 padded to six digits, and prefixed with two filler
 * characters that Decode drops.
 */
using System;
using System.Text;

public static class IntObfuscator
{
    private const string Base62Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    private const int Base = 62;
    private const int FixedLength = 8;
    private const int PrefixLength = 2;

    // 可在游戏初始化时自定义此值（建议为程序集或项目级别的固定值）
    private const int SecretKey = 0x3F3F3F3F; // 随意设定你的密钥

    public static string Encode(int number)
    {
        int obfuscatedValue = number ^ SecretKey;
        string base62Str = EncodeBase62(obfuscatedValue);
        // Any 32-bit value fits in six base-62 digits because 62^6 exceeds 2^32, so Encode always
        // returns eight characters.
        while (base62Str.Length < FixedLength - PrefixLength)
            base62Str = "0" + base62Str;

        // The prefix is drawn from a Random seeded with the XORed value and carries no data.
        string prefix = GenerateFakePrefix(obfuscatedValue, PrefixLength);
        return prefix + base62Str;
    }

    public static int Decode(string encoded)
    {
        if (encoded.Length < FixedLength)
        {
            encoded = new string('A', FixedLength - encoded.Length) + encoded; // Padding shortened strings
        }

        if (encoded.Length != FixedLength)
            throw new ArgumentException("Encoded string must be exactly 8 characters after padding.");

        string core = encoded.Substring(PrefixLength);
        int obfuscatedValue = DecodeBase62(core);
        return obfuscatedValue ^ SecretKey; // 解密恢复
    }

    private static string EncodeBase62(int number)
    {
        if (number == 0) return "0";

        uint value = unchecked((uint)number);
        var sb = new StringBuilder();
        while (value > 0)
        {
            sb.Insert(0, Base62Chars[(int)(value % Base)]);
            value /= Base;
        }
        return sb.ToString();
    }

    private static int DecodeBase62(string encoded)
    {
        int result = 0;
        foreach (char c in encoded)
        {
            int value = Base62Chars.IndexOf(c);
            if (value < 0)
                throw new ArgumentException("Invalid character in encoded string.");
            // Accumulates in int; for example, 0000A1 gives 10×62+1 = 621. In an unchecked
            // context, values written from unsigned numbers above int.MaxValue wrap back to the
            // same bit pattern.
            result = result * Base + value;
        }
        return result;
    }

    private static string GenerateFakePrefix(int seed, int length)
    {
        var sb = new StringBuilder();
        var rnd = new Random(seed);
        for (int i = 0; i < length; i++)
        {
            sb.Append(Base62Chars[rnd.Next(Base)]);
        }
        return sb.ToString();
    }
}
