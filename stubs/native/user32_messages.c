/*
 * Stand-in for user32's message queue as CyvaTix's PageLibrary reads it. Mono's windows keep their
 * messages in Mono's own queue, not in a Windows one, so PeekMessage finds no message waiting.
 */
int PeekMessageA(void *msg, void *window, unsigned int filterMin, unsigned int filterMax, unsigned int remove)
{
    return 0;
}
