/// <summary>
/// XORs each character with the key, so a second call with the same key restores the input.
/// </summary>
internal sealed class StringDecoder
{
	public static string Decode(string text, int key)
	{
		char[] chars = text.ToCharArray();
		for (int index = chars.Length - 1; index >= 0; index--)
		{
			// The char cast keeps only the key's low 16 bits.
			chars[index] ^= (char)key;
		}
		return new string(chars);
	}
}
