/*
 * Stands in for the device plug-in library AndroidSystemPlugin (push notification registration,
 * the native web view and the clipboard), called by PushNotification.cs, WebViewObject.cs and
 * AbstractClipBoardHelper.cs through DllImport. There is no device here: each function keeps the
 * state it is given (registration, web view URL, margins and visibility, clipboard text) and
 * reports success. Strings handed back are malloc'd copies, which the .NET marshaller frees.
 * What the plug-in tells the game (UnitySendMessage: an object's name, a method, a text) waits in a
 * queue that the engine's stand-in empties each frame (nextUnityMessage).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static char *dup_or_null(const char *s)
{
	return s ? strdup(s) : NULL;
}

static void replace(char **dst, const char *s)
{
	free(*dst);
	*dst = dup_or_null(s);
}

/* ---- messages to the game (UnitySendMessage) ---- */

typedef struct message {
	char *text;	/* "<object>\n<method>\n<argument>" */
	struct message *next;
} message;

static message *messages_head = NULL;
static message *messages_tail = NULL;

static void unity_send_message(const char *object, const char *method, const char *argument)
{
	message *m = calloc(1, sizeof(message));
	size_t n = strlen(object) + strlen(method) + strlen(argument) + 3;
	if (!m || !(m->text = malloc(n))) {
		free(m);
		return;
	}
	snprintf(m->text, n, "%s\n%s\n%s", object, method, argument);
	if (messages_tail) {
		messages_tail->next = m;
	} else {
		messages_head = m;
	}
	messages_tail = m;
}

/* the oldest message not yet delivered, or NULL */
char *nextUnityMessage(void)
{
	message *m = messages_head;
	char *text;
	if (!m) {
		return NULL;
	}
	messages_head = m->next;
	if (!messages_head) {
		messages_tail = NULL;
	}
	text = m->text;
	free(m);
	return text;
}

/* ---- push notification ---- */

static int push_active = 0;
static char *push_project_number = NULL;
static char *push_object_name = NULL;

void activatePushNotification(const char *projectNumber)
{
	char token[96];
	replace(&push_project_number, projectNumber);
	push_active = 1;
	/* the push service registers the device and hands its token to the object that asked */
	snprintf(token, sizeof token, "device-%ld-%.48s", (long)time(NULL), projectNumber ? projectNumber : "");
	if (push_object_name) {
		unity_send_message(push_object_name, "onActivate", token);
	}
}

int isActivePushNotification(void)
{
	return push_active;
}

void setPushNotificationGameObjectName(const char *name)
{
	replace(&push_object_name, name);
}

/* ---- web view ---- */

typedef struct {
	char *object_name;
	char *url;
	int left, top, right, bottom;
	int visible;
} web_view;

void *webViewInit(const char *gameObjectName)
{
	web_view *v = calloc(1, sizeof(web_view));
	if (v) {
		v->object_name = dup_or_null(gameObjectName);
	}
	return v;
}

int webViewDestroy(void *instance)
{
	web_view *v = instance;
	if (!v) {
		return -1;
	}
	free(v->object_name);
	free(v->url);
	free(v);
	return 0;
}

void webViewSetMargins(void *instance, int left, int top, int right, int bottom)
{
	web_view *v = instance;
	v->left = left;
	v->top = top;
	v->right = right;
	v->bottom = bottom;
}

void webViewSetVisibility(void *instance, int visibility)
{
	((web_view *)instance)->visible = visibility;
}

void webViewLoadURL(void *instance, const char *url, const char *postStr)
{
	replace(&((web_view *)instance)->url, url);
}

void webViewLoadData(void *instance, const char *url, const char *data, const char *mimeType, const char *encoding)
{
	/* the data is shown as the page of the given URL */
	replace(&((web_view *)instance)->url, url);
}

void webViewEvaluateJS(void *instance, const char *js)
{
	/* the stand-in web view runs no script */
}

char *webViewGetURL(void *instance)
{
	web_view *v = instance;
	return strdup(v->url ? v->url : "");
}

void webViewDeleteAllCookies(void *instance)
{
	/* the stand-in web view keeps no cookies */
}

/* ---- clipboard ---- */

static char *clip_text = NULL;

void initClipBoard(void)
{
}

void setTextClipBoard(const char *text)
{
	replace(&clip_text, text);
}

char *getTextClipBoard(void)
{
	return strdup(clip_text ? clip_text : "");
}
