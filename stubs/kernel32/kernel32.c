/* Stand-in for kernel32's SetConsoleCtrlHandler (Windows only): on Linux there are no console
 * control events, so the handler is accepted (TRUE) and never called. */
int SetConsoleCtrlHandler(void *handler, int add)
{
    (void)handler;
    (void)add;
    return 1;
}
