/* Stand-in for AuthSptBridge.dll: AuthSupportAccess is the licence check and, with no licence to
 * be had here, always refuses (-1); AuthSupportUnZipPlugin extracts every file of a plugin's .cab
 * into the given folder, with libmspack. */
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <mspack.h>
#include "native.h"

int AuthSupportAccess(const char *lpApName, const char *lpPackageName)
{
	return -1;
}

/* Copies a path that arrived as a char[], with '/' for each '\'. */
static void unix_path(char *path, const char *text, int length)
{
	int i;

	snprintf(path, PATH_MAX, "%.*s", length, text != NULL ? text : "");
	for (i = 0; path[i] != '\0'; i++)
		if (path[i] == '\\')
			path[i] = '/';
}

/* Creates every folder of the path up to its last '/'. */
static void make_folders(char *path)
{
	char *slash;

	for (slash = strchr(path + 1, '/'); slash != NULL; slash = strchr(slash + 1, '/'))
	{
		*slash = '\0';
		mkdir(path, 0755);
		*slash = '/';
	}
}

int AuthSupportUnZipPlugin(const char *p_szInputFileLocation, const char *p_szOutputFileLocation)
{
	const char *frame = WRAPPER_FRAME;
	char cab_path[PATH_MAX], folder[PATH_MAX], path[2 * PATH_MAX];
	struct mscab_decompressor *decompressor;
	struct mscabd_cabinet *cabinet;
	struct mscabd_file *file;
	int result = 0;

	unix_path(cab_path, p_szInputFileLocation, text_length(p_szInputFileLocation, frame));
	unix_path(folder, p_szOutputFileLocation,
		text_length(p_szOutputFileLocation, block_end(p_szInputFileLocation, frame)));

	decompressor = mspack_create_cab_decompressor(NULL);
	if (decompressor == NULL)
		return -1;
	cabinet = decompressor->open(decompressor, cab_path);
	if (cabinet == NULL)
	{
		mspack_destroy_cab_decompressor(decompressor);
		return -1;
	}
	for (file = cabinet->files; file != NULL; file = file->next)
	{
		char name[PATH_MAX];

		unix_path(name, file->filename, strlen(file->filename));
		snprintf(path, sizeof path, "%s/%s", folder, name);
		make_folders(path);
		if (decompressor->extract(decompressor, file, path) != MSPACK_ERR_OK)
			result = -1;
	}
	decompressor->close(decompressor, cabinet);
	mspack_destroy_cab_decompressor(decompressor);
	return result;
}
