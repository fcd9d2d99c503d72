/* Stand-in for the Windows Installer's MSI.DLL: the few Msi* database calls the setup program
 * makes, handed to Debian's libmsi. Handles are small integers mapped to libmsi objects.
 * Strings arrive and leave as UTF-8 (Mono marshals CharSet.Auto strings that way on Linux). */
#include <libmsi.h>
#include <string.h>

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_HANDLE 6u
#define ERROR_OPEN_FAILED 110u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_MORE_DATA 234u
#define ERROR_NO_MORE_ITEMS 259u
#define ERROR_BAD_QUERY_SYNTAX 1615u
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619u
#define ERROR_FUNCTION_FAILED 1627u

static GHashTable *handles;                  /* handle number -> libmsi object */
static unsigned next_handle;
static GMutex lock;

static unsigned put(gpointer obj)
{
    g_mutex_lock(&lock);
    if (!handles) handles = g_hash_table_new_full(NULL, NULL, NULL, g_object_unref);
    do next_handle++; while (next_handle == 0 || g_hash_table_contains(handles, GUINT_TO_POINTER(next_handle)));
    unsigned h = next_handle;
    g_hash_table_insert(handles, GUINT_TO_POINTER(h), obj);
    g_mutex_unlock(&lock);
    return h;
}

static gpointer get(unsigned h, GType type)
{
    g_mutex_lock(&lock);
    gpointer o = handles ? g_hash_table_lookup(handles, GUINT_TO_POINTER(h)) : NULL;
    g_mutex_unlock(&lock);
    return o && G_TYPE_CHECK_INSTANCE_TYPE(o, type) ? o : NULL;
}

/* persist: 0 read-only, 1 transacted, 2 direct, 3 create, 4 create direct (numbers of MSIDBOPEN_*). */
unsigned MsiOpenDatabase(const char *path, int persist, unsigned *hdb)
{
    static const guint flags[] = { LIBMSI_DB_FLAGS_READONLY, LIBMSI_DB_FLAGS_TRANSACT, 0,
                                   LIBMSI_DB_FLAGS_CREATE | LIBMSI_DB_FLAGS_TRANSACT, LIBMSI_DB_FLAGS_CREATE };
    if (!path || !hdb || persist < 0 || persist > 4) return ERROR_INVALID_PARAMETER;
    *hdb = 0;
    gchar *unix_path = g_strdelimit(g_strdup(path), "\\", '/');   /* Windows separators, as MONO_IOMAP does */
    LibmsiDatabase *db = libmsi_database_new(unix_path, flags[persist], persist ? unix_path : NULL, NULL);
    g_free(unix_path);
    if (!db) return ERROR_OPEN_FAILED;
    *hdb = put(db);
    return ERROR_SUCCESS;
}

/* A package handle here is the package's database opened read-only. */
unsigned MsiOpenPackage(const char *path, unsigned *hpkg)
{
    return MsiOpenDatabase(path, 0, hpkg) ? ERROR_INSTALL_PACKAGE_OPEN_FAILED : ERROR_SUCCESS;
}

unsigned MsiDatabaseOpenView(unsigned hdb, const char *query, unsigned *hview)
{
    LibmsiDatabase *db = get(hdb, LIBMSI_TYPE_DATABASE);
    if (!db) return ERROR_INVALID_HANDLE;
    if (!query || !hview) return ERROR_INVALID_PARAMETER;
    *hview = 0;
    LibmsiQuery *q = libmsi_query_new(db, query, NULL);
    if (!q) return ERROR_BAD_QUERY_SYNTAX;
    *hview = put(q);
    return ERROR_SUCCESS;
}

unsigned MsiViewExecute(unsigned hview, unsigned hrec)
{
    LibmsiQuery *q = get(hview, LIBMSI_TYPE_QUERY);
    LibmsiRecord *r = hrec ? get(hrec, LIBMSI_TYPE_RECORD) : NULL;
    if (!q || (hrec && !r)) return ERROR_INVALID_HANDLE;
    return libmsi_query_execute(q, r, NULL) ? ERROR_SUCCESS : ERROR_FUNCTION_FAILED;
}

unsigned MsiViewFetch(unsigned hview, unsigned *hrec)
{
    LibmsiQuery *q = get(hview, LIBMSI_TYPE_QUERY);
    if (!q) return ERROR_INVALID_HANDLE;
    if (!hrec) return ERROR_INVALID_PARAMETER;
    *hrec = 0;
    GError *err = NULL;
    LibmsiRecord *r = libmsi_query_fetch(q, &err);
    if (!r) {
        unsigned rc = err ? ERROR_FUNCTION_FAILED : ERROR_NO_MORE_ITEMS;
        g_clear_error(&err);
        return rc;
    }
    *hrec = put(r);
    return ERROR_SUCCESS;
}

/* *len is in characters. On entry it is the buffer size including the terminator. The program
 * declares it `out uint`; Mono passes a blittable `out` by pointer to the caller's variable without
 * clearing it, so the value the caller set (GetMsiProp: 64, the StringBuilder capacity Mono sized
 * the native buffer from) is what arrives here. A value that does not fit with its terminator
 * fails with ERROR_MORE_DATA, an empty buffer, and *len = the needed length without terminator.
 * On success *len = characters copied. UTF-8 byte length is checked too, so the copy never
 * overruns a buffer of *len bytes. */
unsigned MsiRecordGetString(unsigned hrec, unsigned field, char *buf, unsigned *len)
{
    LibmsiRecord *r = get(hrec, LIBMSI_TYPE_RECORD);
    if (!r) return ERROR_INVALID_HANDLE;
    if (!len || (buf == NULL && *len)) return ERROR_INVALID_PARAMETER;
    gchar *s = libmsi_record_get_string(r, field);
    if (!s) s = g_strdup("");
    size_t bytes = strlen(s);
    unsigned chars = (unsigned)g_utf8_strlen(s, -1), rc = ERROR_SUCCESS;
    if (!buf || bytes >= *len) {
        if (buf && *len) buf[0] = 0;
        rc = ERROR_MORE_DATA;
    } else
        memcpy(buf, s, bytes + 1);
    *len = chars;
    g_free(s);
    return rc;
}

unsigned MsiViewClose(unsigned hview)
{
    LibmsiQuery *q = get(hview, LIBMSI_TYPE_QUERY);
    if (!q) return ERROR_INVALID_HANDLE;
    libmsi_query_close(q, NULL);
    return ERROR_SUCCESS;
}

unsigned MsiCloseHandle(unsigned h)
{
    if (h == 0) return ERROR_SUCCESS;
    g_mutex_lock(&lock);
    gboolean found = handles && g_hash_table_remove(handles, GUINT_TO_POINTER(h));
    g_mutex_unlock(&lock);
    return found ? ERROR_SUCCESS : ERROR_INVALID_HANDLE;
}
