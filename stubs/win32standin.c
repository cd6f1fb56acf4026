/*
 * Stand-in for the Windows cursor API on Linux (not part of the library): exports the five
 * user32.dll, comctl32.dll and gdi32.dll functions that ExtCursor P/Invokes and forwards each
 * call to the managed side (Win32StandIn.cs) once it has registered. Unregistered, each returns 0.
 * ExtCursors.dll.config maps the three DLL names to this library for Mono.
 */
#include <stddef.h>

typedef void *(*load_image_fn)(void *hinst, const char *name, int type, int cx, int cy, int flags);
typedef int (*handle_fn)(void *handle);
typedef void *(*create_icon_indirect_fn)(void *icon_info);
typedef int (*image_list_draw_fn)(void *himl, int i, void *hdc, int x, int y, int style);

static load_image_fn load_image;
static handle_fn destroy_cursor;
static create_icon_indirect_fn create_icon_indirect;
static image_list_draw_fn image_list_draw;
static handle_fn delete_object;

void Win32StandIn_Register(load_image_fn li, handle_fn dc, create_icon_indirect_fn cii,
                           image_list_draw_fn ild, handle_fn dobj)
{
    load_image = li;
    destroy_cursor = dc;
    create_icon_indirect = cii;
    image_list_draw = ild;
    delete_object = dobj;
}

void *LoadImage(void *hinst, const char *name, int type, int cx, int cy, int flags)
{
    return load_image ? load_image(hinst, name, type, cx, cy, flags) : NULL;
}

int DestroyCursor(void *cursor)
{
    return destroy_cursor ? destroy_cursor(cursor) : 0;
}

void *CreateIconIndirect(void *icon_info)
{
    return create_icon_indirect ? create_icon_indirect(icon_info) : NULL;
}

int ImageList_Draw(void *himl, int i, void *hdc, int x, int y, int style)
{
    return image_list_draw ? image_list_draw(himl, i, hdc, x, y, style) : 0;
}

int DeleteObject(void *object)
{
    return delete_object ? delete_object(object) : 0;
}
