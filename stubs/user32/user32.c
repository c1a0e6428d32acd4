/*
 * Stand-in for user32.dll's SendMessageA under Mono on Linux, built as libuser32.so beside the
 * program (stubs/user32/user32.targets). Mono's own map sends SendMessageA to a function that
 * only prints, so the message never reaches the window. This one hands it to Mono's Windows
 * Forms (System.Windows.Forms.XplatUI.SendMessage). On the window's UI thread that runs the
 * WndProc and returns its answer; from another thread it queues the message for the UI thread
 * and returns 0 at once, where Windows would wait for the answer. The runtime's embedding API
 * is exported by the mono executable itself, so nothing is linked here.
 */
#include <stdint.h>
#include <stddef.h>

typedef struct _MonoImage MonoImage;
typedef struct _MonoClass MonoClass;
typedef struct _MonoMethod MonoMethod;
typedef struct _MonoObject MonoObject;

extern MonoImage *mono_image_loaded(const char *name);
extern MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
extern MonoMethod *mono_class_get_method_from_name(MonoClass *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
extern void *mono_object_unbox(MonoObject *obj);

int SendMessageA(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
    static MonoMethod *send_message;
    if (send_message == NULL)
    {
        MonoImage *forms = mono_image_loaded("System.Windows.Forms");
        MonoClass *xplatui = forms ? mono_class_from_name(forms, "System.Windows.Forms", "XplatUI") : NULL;
        send_message = xplatui ? mono_class_get_method_from_name(xplatui, "SendMessage", 4) : NULL;
        if (send_message == NULL)
            return 0;
    }
    void *args[4] = { &hwnd, &msg, &wParam, &lParam };
    MonoObject *exc = NULL;
    MonoObject *result = mono_runtime_invoke(send_message, NULL, args, &exc);
    if (exc != NULL || result == NULL)
        return 0;
    return (int)*(intptr_t *)mono_object_unbox(result);
}
