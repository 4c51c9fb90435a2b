/* Stands in for Steam's SteamworksNative library: achievements committed are kept, one name a line, in $STEAM_STANDIN_FILE, else ./steam_achievements.txt. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*stats_received_fn)(unsigned long long gameId, int resultCode, unsigned int steamUserId);
typedef void (*stats_stored_fn)(int isSuccess);

static stats_received_fn stats_received;
static stats_stored_fn stats_stored;
static int stats_requested, store_pending, store_ok;
static char set[64][128];
static int set_count;

static const char *store_path(void)
{
	const char *p = getenv("STEAM_STANDIN_FILE");
	return p && *p ? p : "steam_achievements.txt";
}

static int is_stored(const char *name)
{
	char line[128];
	int found = 0;
	FILE *f = fopen(store_path(), "r");
	if (!f) return 0;
	while (!found && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\n")] = 0;
		found = strcmp(line, name) == 0;
	}
	fclose(f);
	return found;
}

int Initialize(void *overlayStatusChange, stats_received_fn userStatsReceived, stats_stored_fn userStatsStored, void *textInputDismissed,
	void *leaderboardFound, void *leaderboardInitialized, void *friendScoreDownloaded, void *completedFriendScoreDownload,
	void *sharedFile, void *publishedFile, void *updatedFile, void *deletedFile, void *enumeratedFiles, void *receivedFileInfo)
{
	stats_received = userStatsReceived;
	stats_stored = userStatsStored;
	return 1;
}

int RequestCurrentStats(void)
{
	stats_requested = 1;
	return 1;
}

void SetAchievement(const char *name)
{
	for (int i = 0; i < set_count; i++)
		if (strcmp(set[i], name) == 0) return;
	if (set_count < 64 && strlen(name) < sizeof set[0]) strcpy(set[set_count++], name);
}

void CommitStats(void)
{
	store_ok = 1;
	for (int i = 0; i < set_count; i++)
		if (!is_stored(set[i])) {
			FILE *f = fopen(store_path(), "a");
			if (!f || fprintf(f, "%s\n", set[i]) < 0) store_ok = 0;
			if (f && fclose(f) != 0) store_ok = 0;
		}
	set_count = 0;
	store_pending = 1;
}

void RunCallbacks(void)
{
	if (stats_requested && stats_received) {
		stats_requested = 0;
		stats_received(0, 1, 0);
	}
	if (store_pending && stats_stored) {
		store_pending = 0;
		stats_stored(store_ok);
	}
}

void Shutdown(void)
{
	stats_received = NULL;
	stats_stored = NULL;
}
