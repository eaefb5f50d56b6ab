/* Stand-in for the phone's native side of NativeBridge (libnativebridge): there is no phone here, so each call
   prints what the phone would do. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void say(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    printf("native: ");
    vprintf(format, args);
    printf("\n");
    fflush(stdout);
    va_end(args);
}

/* No sign-in service: answers false. */
void _AuthenticatePlayer(void (*callback)(int))
{
    say("sign-in asked, no sign-in service");
    callback(0);
}

void _ShowLeaderboard(const char *leaderboardID)
{
    say("show leaderboard %s", leaderboardID);
}

void _SubmitScore(int score, const char *leaderboardID)
{
    say("submit score %d to %s", score, leaderboardID);
}

void _RateApp(const char *appID)
{
    say("rate app %s", appID);
}

void _MoreGames(const char *url)
{
    say("more games %s", url);
}

void _ShareImageAndText(const char *imagePath, const char *text)
{
    say("share %s with \"%s\"", imagePath, text);
}

void _ExitApp(void)
{
    say("exit app");
    exit(0);
}

/* Prints the alert and answers its first button. */
void _ShowAlert(const char *title, const char *message, const char **buttons, int size, void (*callback)(int))
{
    say("alert \"%s\": %s", title, message);
    for (int i = 0; i < size; i++)
        say("  [%d] %s", i, buttons[i]);
    say("alert answered with button 0");
    callback(0);
}

/* No app is installed here. */
int _CheckAppInstalled(const char *unit)
{
    say("is %s installed: no", unit);
    return 0;
}

int _OpenAppInStore(const char *unit)
{
    say("open %s in the app store", unit);
    return 1;
}
