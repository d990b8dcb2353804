/* Stand-in for the ESC logging DLLs (Wavx_ESC_Logging.dll, Quarodor_ESC_Logging.dll): _Print,
 * _PrintEnter, _PrintExit and _PrintError append one line each to the log file that ESC_LOG_FILE
 * names, else ESC_Logging.log in the temp folder. */
#include <stdio.h>
#include <stdlib.h>
#include <time.h>
#include "native.h"

static void log_line(const char *kind, const char *function, int function_length, int has_line, int line,
	const char *text, int text_length)
{
	const char *path = getenv("ESC_LOG_FILE");
	char default_path[4096], stamp[32];
	time_t now = time(NULL);
	FILE *file;

	if (path == NULL || *path == '\0')
	{
		const char *temp = getenv("TMPDIR");
		snprintf(default_path, sizeof default_path, "%s/ESC_Logging.log", temp != NULL && *temp != '\0' ? temp : "/tmp");
		path = default_path;
	}
	file = fopen(path, "a");
	if (file == NULL)
		return;
	strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
	if (has_line)
		fprintf(file, "%s %s%.*s(%d): %.*s\n", stamp, kind, function_length, function, line, text_length, text);
	else
		fprintf(file, "%s %s%.*s: %.*s\n", stamp, kind, function_length, function, text_length, text);
	fclose(file);
}

void _Print(const char *function, const char *formatstring)
{
	const char *frame = WRAPPER_FRAME;
	log_line("", function, text_length(function, frame), 0, 0,
		formatstring, text_length(formatstring, block_end(function, frame)));
}

void _PrintEnter(const char *function, const char *formatstring)
{
	const char *frame = WRAPPER_FRAME;
	log_line("Enter ", function, text_length(function, frame), 0, 0,
		formatstring, text_length(formatstring, block_end(function, frame)));
}

void _PrintExit(const char *function, const char *formatstring)
{
	const char *frame = WRAPPER_FRAME;
	log_line("Exit ", function, text_length(function, frame), 0, 0,
		formatstring, text_length(formatstring, block_end(function, frame)));
}

void _PrintError(const char *function, int linenumber, const char *formatstring)
{
	const char *frame = WRAPPER_FRAME;
	log_line("Error ", function, text_length(function, frame), 1, linenumber,
		formatstring, text_length(formatstring, block_end(function, frame)));
}
