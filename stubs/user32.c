/*
 * Stand-in for the one call this program makes into Windows' user32.dll, for machines that have
 * no such library. It shows no window: the message goes to standard error, and the answer is the
 * one a box with only an OK button gives.
 */
#include <stdio.h>

int MessageBoxA(int hWnd, const char *text, const char *title, unsigned int type)
{
	fprintf(stderr, "%s: %s\n", title, text);
	return 1;
}
