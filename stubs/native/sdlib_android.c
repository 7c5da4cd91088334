/*
 * Stands in for the device sound engine library sdlib_android (SdSoundSystem), called by
 * SoundManager.cs through DllImport. There is no audio device here: the library keeps the state
 * the game gives it (initialisation, suspension, master volume, banks, and sounds with their
 * volume, pause flag and start offset) and reports success. Ids start at 1; 0 is the invalid id.
 * A sound lives until it is stopped, since no audio is played that could end it.
 */
#include <stdio.h>
#include <stdlib.h>

#define SUCCEEDED 0
#define FAILED (-1)
#define FAILED_INVALID_ARGS (-101)

typedef struct {
	int used;
} bank;

typedef struct {
	int bank_id;
	int exists;
	int started;
	int paused;
	float volume;
	int offset_msec;
} sound;

static int initialized = 0;
static int suspended = 0;
static float master_volume = 1.0f;
static void *asset_manager = NULL;

static bank *banks = NULL;
static int bank_count = 0;
static sound *sounds = NULL;
static int sound_count = 0;

static int add_bank(void)
{
	bank *grown = realloc(banks, sizeof(bank) * (bank_count + 1));
	if (!grown) {
		return 0;
	}
	banks = grown;
	banks[bank_count].used = 1;
	return ++bank_count;
}

static bank *get_bank(int bankId)
{
	if (bankId < 1 || bankId > bank_count || !banks[bankId - 1].used) {
		return NULL;
	}
	return &banks[bankId - 1];
}

static sound *get_sound(int soundId)
{
	if (soundId < 1 || soundId > sound_count || !sounds[soundId - 1].exists) {
		return NULL;
	}
	return &sounds[soundId - 1];
}

int SdSoundSystem_Initialize(const char *config)
{
	initialized = 1;
	suspended = 0;
	return SUCCEEDED;
}

void SdSoundSystem_Release(void)
{
	free(banks);
	free(sounds);
	banks = NULL;
	sounds = NULL;
	bank_count = 0;
	sound_count = 0;
	initialized = 0;
}

int SdSoundSystem_IsInitialized(void)
{
	return initialized;
}

int SdSoundSystem_Suspend(void)
{
	suspended = 1;
	return SUCCEEDED;
}

int SdSoundSystem_Resume(void)
{
	suspended = 0;
	return SUCCEEDED;
}

int SdSoundSystem_ResumeFadeIn(int transTimeMSec)
{
	suspended = 0;
	return SUCCEEDED;
}

int SdSoundSystem_AddData(void *akbBin)
{
	return akbBin ? add_bank() : 0;
}

int SdSoundSystem_AddStreamDataFromPath(const char *akbFilePath)
{
	/* a path inside the application's packaged assets, read through the asset manager */
	return (akbFilePath && akbFilePath[0]) ? add_bank() : 0;
}

int SdSoundSystem_AddStreamDataFromFile(const char *akbFilePath)
{
	FILE *f = akbFilePath ? fopen(akbFilePath, "rb") : NULL;
	if (!f) {
		return 0;
	}
	fclose(f);
	return add_bank();
}

int SdSoundSystem_RemoveData(int bankId)
{
	bank *b = get_bank(bankId);
	int i;
	if (!b) {
		return FAILED_INVALID_ARGS;
	}
	b->used = 0;
	for (i = 0; i < sound_count; i++) {
		if (sounds[i].bank_id == bankId) {
			sounds[i].exists = 0;
		}
	}
	return SUCCEEDED;
}

int SdSoundSystem_CreateSound(int bankId, int soundIndex)
{
	sound *grown;
	if (!initialized || !get_bank(bankId) || soundIndex < 0) {
		return 0;
	}
	grown = realloc(sounds, sizeof(sound) * (sound_count + 1));
	if (!grown) {
		return 0;
	}
	sounds = grown;
	sounds[sound_count].bank_id = bankId;
	sounds[sound_count].exists = 1;
	sounds[sound_count].started = 0;
	sounds[sound_count].paused = 0;
	sounds[sound_count].volume = 1.0f;
	sounds[sound_count].offset_msec = 0;
	return ++sound_count;
}

int SdSoundSystem_SoundCtrl_Start(int soundId, int offsetTimeMSec)
{
	sound *s = get_sound(soundId);
	if (!s) {
		return FAILED_INVALID_ARGS;
	}
	s->started = 1;
	s->offset_msec = offsetTimeMSec;
	return SUCCEEDED;
}

int SdSoundSystem_SoundCtrl_StartFadeIn(int soundId, int transTimeMSec, float initVolume, float targetVolume, int offsetTimeMSec)
{
	sound *s = get_sound(soundId);
	if (!s) {
		return FAILED_INVALID_ARGS;
	}
	/* without a clock of its own the fade is taken as done: the sound is at its target volume */
	s->volume = targetVolume;
	return SdSoundSystem_SoundCtrl_Start(soundId, offsetTimeMSec);
}

void SdSoundSystem_SoundCtrl_Stop(int soundId, int transTimeMSec)
{
	sound *s = get_sound(soundId);
	if (s) {
		s->exists = 0;
	}
}

void SdSoundSystem_StopAllSounds(int transTimeMSec)
{
	int i;
	for (i = 0; i < sound_count; i++) {
		sounds[i].exists = 0;
	}
}

int SdSoundSystem_SoundCtrl_IsExist(int soundId)
{
	return get_sound(soundId) != NULL;
}

void SdSoundSystem_SoundCtrl_SetPause(int soundId, int pauseOn, int transTimeMSec)
{
	sound *s = get_sound(soundId);
	if (s) {
		s->paused = pauseOn ? 1 : 0;
	}
}

int SdSoundSystem_SoundCtrl_IsPaused(int soundId)
{
	sound *s = get_sound(soundId);
	return s ? s->paused : 0;
}

int SdSoundSystem_SetMasterVolume(float volume, int transTimeMSec)
{
	master_volume = volume;
	return SUCCEEDED;
}

void SdSoundSystem_SoundCtrl_SetVolume(int soundId, float volume, int transTimeMSec)
{
	sound *s = get_sound(soundId);
	if (s) {
		s->volume = volume;
	}
}

float SdSoundSystem_SoundCtrl_GetVolume(int soundId)
{
	sound *s = get_sound(soundId);
	return s ? s->volume : 0.0f;
}

int SdSoundSystem_SoundCtrl_IsLoop(int soundId)
{
	/* the bank data is not read, so no sound is known to loop */
	return 0;
}

int SdSoundSystem_SoundCtrl_GetElapsedPlaybackTime(int soundId)
{
	/* nothing is played, so a sound stays where it was started */
	sound *s = get_sound(soundId);
	return s ? s->offset_msec : 0;
}

int SdSoundSystem_SetAssetManagerFromJava(void *assetMgr)
{
	asset_manager = assetMgr;
	return SUCCEEDED;
}
