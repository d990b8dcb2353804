/* Shared by the native stand-ins (stubs/native): how a char[] argument arrives from Mono. */
#ifndef NATIVE_H
#define NATIVE_H

#include <stddef.h>

/* Mono hands a char[] over as a copy on its wrapper's stack: one byte a character and no NUL, in
 * a zeroed block rounded up to 16 bytes, each argument's block just below the one before; the
 * first block ends at the wrapper's frame (on arm64; elsewhere the frame lies above it). A text
 * so ends at its first NUL or at the end of its block, the start of the block above it, and no
 * byte past that is read. An empty or null array arrives as NULL. */
#define WRAPPER_FRAME ((const char *)__builtin_frame_address(1))

static inline int text_length(const char *text, const char *end)
{
	int length = 0;

	if (text == NULL)
		return 0;
	while (text + length < end && text[length] != '\0')
		length++;
	return length;
}

/* The end of the block of a char[] argument that follows the argument above (NULL if empty). */
static inline const char *block_end(const char *above, const char *frame)
{
	return above != NULL ? above : frame;
}

#endif
