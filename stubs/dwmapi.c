/* Stand-in for Windows' dwmapi.dll (not the real one): Mono loads it as libdwmapi.so so that
   the main form's constructor can call DwmSetWindowAttribute. Every call succeeds (S_OK). */
int DwmSetWindowAttribute(void *hwnd, int attribute, const void *value, int size)
{
    (void)hwnd; (void)attribute; (void)value; (void)size;
    return 0;
}
