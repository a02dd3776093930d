/*
 * Shared by the stand-ins in this folder: turns a UTF-16 path from ConsoleInterface, with
 * backslashes as separators, into a UTF-8 path with slashes.
 */
#include <stddef.h>
#include <stdint.h>

static void WidePathToPath(const uint16_t* Wide, char* Out, size_t Size)
{
	size_t Length = 0;
	for (; *Wide && Length + 4 < Size; ++Wide)
	{
		uint32_t Char = *Wide == '\\' ? '/' : *Wide;
		if (Char < 0x80)
		{
			Out[Length++] = (char)Char;
		}
		else if (Char < 0x800)
		{
			Out[Length++] = (char)(0xC0 | (Char >> 6));
			Out[Length++] = (char)(0x80 | (Char & 0x3F));
		}
		else
		{
			Out[Length++] = (char)(0xE0 | (Char >> 12));
			Out[Length++] = (char)(0x80 | ((Char >> 6) & 0x3F));
			Out[Length++] = (char)(0x80 | (Char & 0x3F));
		}
	}
	Out[Length] = 0;
}
