/* Stand-in for the GDT ad SDK's native side (libgdt): an ad service is not rebuilt; a request loads an ad at once. */
#include <stdio.h>

static int loaded;

void _SetSDKParameters(const char *appID, const char *posID)
{
    printf("gdt: app %s, placement %s\n", appID, posID);
    fflush(stdout);
}

void _RequestInterstitial(void (*callback)(int))
{
    loaded = 1;
    printf("gdt: interstitial loaded\n");
    fflush(stdout);
    callback(0);
}

int _IsInterstialShowable(void)
{
    return loaded;
}

/* Shows the loaded ad, using it up, and calls back when it closes. */
void _ShowInterstital(void (*callback)(void))
{
    if (!loaded)
        return;
    loaded = 0;
    printf("gdt: interstitial shown\n");
    fflush(stdout);
    callback();
}
