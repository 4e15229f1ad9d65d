/* Stand-in for the Windows user32.dll calls of NativeMethods. The build compiles it into
   libuser32.so beside LaunchContextWindow.exe, where Mono finds it for "user32.dll".
   No window of another program exists here: FindWindow finds none, the others do nothing
   and report success. */

typedef struct { int x; int y; } POINT;

void *FindWindow(const char *class_name, const char *window_name)
{
    return 0;
}

int ClientToScreen(void *window, POINT *point)
{
    return 1;
}

unsigned int SendInput(unsigned int count, void *inputs, int size)
{
    return count;
}

int ShowWindowAsync(void *window, int command)
{
    return 1;
}

int BringWindowToTop(void *window)
{
    return 1;
}
