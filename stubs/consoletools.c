/*
 * Stand-in for a platform's console tools library (Windows\WindowsTools.dll, Xenon\XeTools.dll,
 * PS3\PS3Tools.dll), which talks to console devices. Here the targets are the subfolders of the
 * folder that the environment variable CONSOLE_TARGETS names, each named after its folder, the
 * first by name being the default, and a file copied to a target lands inside its folder.
 * GetConsoleSupport hands out the table that ConsoleInterface's FConsoleSupport describes.
 */
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "widepath.h"

typedef struct
{
	uint16_t Name[NAME_MAX + 1];
	char Folder[PATH_MAX];
	int bIsDefault;
} FTarget;

/* The targets of the last scan. Handles from earlier scans stay valid: they are never freed. */
static FTarget** Targets;
static int NumTargets;

static int ByName(const struct dirent** A, const struct dirent** B)
{
	return strcmp((*A)->d_name, (*B)->d_name);
}

static void ScanTargets(void)
{
	const char* Root = getenv("CONSOLE_TARGETS");
	struct dirent** Entries = NULL;
	int NumEntries = Root ? scandir(Root, &Entries, NULL, ByName) : 0;
	NumTargets = 0;
	Targets = realloc(Targets, sizeof(FTarget*) * (NumEntries > 0 ? NumEntries : 1));
	for (int Index = 0; Index < NumEntries; ++Index)
	{
		const char* Name = Entries[Index]->d_name;
		FTarget* Target = calloc(1, sizeof(FTarget));
		struct stat Info;
		snprintf(Target->Folder, sizeof Target->Folder, "%s/%s", Root, Name);
		if (Name[0] == '.' || stat(Target->Folder, &Info) != 0 || !S_ISDIR(Info.st_mode))
		{
			free(Target);
		}
		else
		{
			for (size_t Char = 0; Name[Char]; ++Char)
			{
				Target->Name[Char] = (unsigned char)Name[Char];
			}
			Target->bIsDefault = NumTargets == 0;
			Targets[NumTargets++] = Target;
		}
		free(Entries[Index]);
	}
	free(Entries);
}

/* Called with NULL, rescans and returns the count; otherwise fills up to MaxTargets handles. */
static int EnumerateAvailableTargets(FTarget** OutTargets, int MaxTargets)
{
	if (OutTargets == NULL)
	{
		ScanTargets();
		return NumTargets;
	}
	int Count = NumTargets < MaxTargets ? NumTargets : MaxTargets;
	memcpy(OutTargets, Targets, sizeof(FTarget*) * Count);
	return Count;
}

static const uint16_t* GetTargetName(FTarget* Target)
{
	return Target->Name;
}

static unsigned char IsDefaultTarget(FTarget* Target)
{
	return (unsigned char)Target->bIsDefault;
}

/* The path of a remote file inside the target's folder; ".." and "." are resolved within it. */
static void ToRemotePath(const FTarget* Target, const uint16_t* RemoteFile, char* Out, size_t Size)
{
	char Relative[PATH_MAX];
	char* Segments[PATH_MAX / 2];
	int NumSegments = 0;
	WidePathToPath(RemoteFile, Relative, sizeof Relative);
	for (char* Segment = strtok(Relative, "/"); Segment; Segment = strtok(NULL, "/"))
	{
		if (strcmp(Segment, "..") == 0)
		{
			NumSegments -= NumSegments > 0;
		}
		else if (strcmp(Segment, ".") != 0)
		{
			Segments[NumSegments++] = Segment;
		}
	}
	size_t Length = (size_t)snprintf(Out, Size, "%s", Target->Folder);
	for (int Index = 0; Index < NumSegments && Length < Size; ++Index)
	{
		Length += (size_t)snprintf(Out + Length, Size - Length, "/%s", Segments[Index]);
	}
}

static unsigned char MakeDirectory(FTarget* Target, const uint16_t* RemotePath)
{
	char Path[PATH_MAX];
	struct stat Info;
	ToRemotePath(Target, RemotePath, Path, sizeof Path);
	for (char* Slash = strchr(Path + strlen(Target->Folder), '/'); Slash; Slash = strchr(Slash + 1, '/'))
	{
		*Slash = 0;
		mkdir(Path, 0777);
		*Slash = '/';
	}
	mkdir(Path, 0777);
	return stat(Path, &Info) == 0 && S_ISDIR(Info.st_mode);
}

static unsigned char NeedsToCopyFile(FTarget* Target, const uint16_t* PCFile, const uint16_t* RemoteFile, unsigned char bReverse)
{
	char PCPath[PATH_MAX];
	char TargetPath[PATH_MAX];
	struct stat Source;
	struct stat Dest;
	WidePathToPath(PCFile, PCPath, sizeof PCPath);
	ToRemotePath(Target, RemoteFile, TargetPath, sizeof TargetPath);
	if (stat(bReverse ? TargetPath : PCPath, &Source) != 0)
	{
		return 0;
	}
	return stat(bReverse ? PCPath : TargetPath, &Dest) != 0 || Dest.st_size != Source.st_size || Dest.st_mtime < Source.st_mtime;
}

static unsigned char CopyFileToTarget(FTarget* Target, const uint16_t* PCFile, const uint16_t* RemoteFile)
{
	char PCPath[PATH_MAX];
	char TargetPath[PATH_MAX];
	char Chunk[65536];
	size_t NumRead;
	int bOk = 1;
	WidePathToPath(PCFile, PCPath, sizeof PCPath);
	ToRemotePath(Target, RemoteFile, TargetPath, sizeof TargetPath);
	FILE* Source = fopen(PCPath, "rb");
	FILE* Dest = Source ? fopen(TargetPath, "wb") : NULL;
	if (Dest == NULL)
	{
		if (Source)
		{
			fclose(Source);
		}
		return 0;
	}
	while ((NumRead = fread(Chunk, 1, sizeof Chunk, Source)) > 0)
	{
		bOk &= fwrite(Chunk, 1, NumRead, Dest) == NumRead;
	}
	bOk &= !ferror(Source);
	fclose(Source);
	return (unsigned char)((fclose(Dest) == 0) & bOk);
}

typedef struct
{
	void* EnumerateAvailableTargets;
	void* GetTargetName;
	void* IsDefaultTarget;
	void* MakeDirectory;
	void* NeedsToCopyFile;
	void* CopyFileToTarget;
} FConsoleSupport;

static FConsoleSupport ConsoleSupport =
{
	(void*)EnumerateAvailableTargets,
	(void*)GetTargetName,
	(void*)IsDefaultTarget,
	(void*)MakeDirectory,
	(void*)NeedsToCopyFile,
	(void*)CopyFileToTarget,
};

FConsoleSupport* GetConsoleSupport(void)
{
	return &ConsoleSupport;
}
