/*
 * Stand-in for the reader library that Win32.GetPstyleData calls (outside code that can't be had).
 * It reads a file that already holds the record layout of src/Win32.cs: with size 0 or a null
 * buffer it answers the file's length; otherwise it copies at most size bytes into data and
 * returns how many it copied. A file that can't be read gives 0.
 */
#include <stdio.h>

int GetPstyleData(const char *path, int size, void *data)
{
	FILE *file = fopen(path, "rb");
	long count;

	if (file == NULL)
	{
		return 0;
	}
	if (size <= 0 || data == NULL)
	{
		count = (fseek(file, 0, SEEK_END) == 0) ? ftell(file) : 0;
	}
	else
	{
		count = (long)fread(data, 1, (size_t)size, file);
	}
	fclose(file);
	return (count > 0 && count <= 0x7FFFFFFF) ? (int)count : 0;
}
