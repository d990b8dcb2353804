/* Stand-in for the TPM and its COM servers: ole32 CoCreateInstance serves the objects of 001's
 * CPlatformManagerExClass (IPlatformManagerEx: Enabled, Activated, Owned) and of
 * Interop.TrustedPlatformUtil's TpmUtilClass (ITpmUtil: IsAuthLockOut). Each vtable follows its
 * interface's declaration: IUnknown, IDispatch (both interfaces are dual), then the members in order;
 * the members that nothing calls, and IDispatch, answer E_NOTIMPL. The TPM's state is read at each
 * call from the file that TPM_STATE_FILE names, one "Name=1" or "Name=0" line for each of Enabled,
 * Activated, Owned and AuthLockOut (sample: tpm-state.sample); without it the TPM can't be read. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef int16_t VARIANT_BOOL;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

#define S_OK ((HRESULT)0)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID CLSID_CPlatformManagerEx = { 0x03F81CBA, 0xB1F4, 0x436D, { 0x93, 0x8F, 0x40, 0x58, 0x9E, 0xE0, 0x0A, 0x2A } };
static const GUID IID_IPlatformManagerEx = { 0x20787485, 0x5306, 0x441D, { 0xB7, 0xEA, 0xC9, 0x38, 0xB5, 0xC8, 0x3E, 0x8F } };
static const GUID CLSID_TpmUtil = { 0x66A352D2, 0xBA5B, 0x4FF5, { 0x93, 0x3C, 0x1F, 0xDC, 0x85, 0xA1, 0x3A, 0x70 } };
static const GUID IID_ITpmUtil = { 0x1A7DD7E3, 0xD10F, 0x478B, { 0x88, 0xF8, 0x00, 0xBD, 0x46, 0x4C, 0x66, 0xEC } };

struct object
{
	void **vtable;
	const GUID *iid;
	int refs;
};

static HRESULT read_state(const char *name, VARIANT_BOOL *value)
{
	const char *path = getenv("TPM_STATE_FILE");
	size_t length = strlen(name);
	HRESULT result = E_FAIL;
	char line[256];
	FILE *file;

	if (value == NULL)
		return E_POINTER;
	if (path == NULL || (file = fopen(path, "r")) == NULL)
		return E_FAIL;
	while (fgets(line, sizeof line, file) != NULL)
		if (strncmp(line, name, length) == 0 && line[length] == '=')
		{
			*value = atoi(line + length + 1) != 0 ? -1 : 0;
			result = S_OK;
		}
	fclose(file);
	return result;
}

static HRESULT not_implemented(struct object *self)
{
	return E_NOTIMPL;
}

static uint32_t add_ref(struct object *self)
{
	return __sync_add_and_fetch(&self->refs, 1);
}

static uint32_t release(struct object *self)
{
	int refs = __sync_sub_and_fetch(&self->refs, 1);

	if (refs == 0)
		free(self);
	return refs;
}

static HRESULT query_interface(struct object *self, const GUID *iid, void **object)
{
	if (object == NULL)
		return E_POINTER;
	if (memcmp(iid, &IID_IUnknown, sizeof *iid) != 0 && memcmp(iid, &IID_IDispatch, sizeof *iid) != 0
		&& memcmp(iid, self->iid, sizeof *iid) != 0)
	{
		*object = NULL;
		return E_NOINTERFACE;
	}
	add_ref(self);
	*object = self;
	return S_OK;
}

static HRESULT get_Enabled(struct object *self, VARIANT_BOOL *value)
{
	return read_state("Enabled", value);
}

static HRESULT get_Activated(struct object *self, VARIANT_BOOL *value)
{
	return read_state("Activated", value);
}

static HRESULT get_Owned(struct object *self, VARIANT_BOOL *value)
{
	return read_state("Owned", value);
}

static HRESULT IsAuthLockOut(struct object *self, VARIANT_BOOL *locked)
{
	return read_state("AuthLockOut", locked);
}

/* IPlatformManagerEx: Enabled, Activated, Owned, TakeTpmOwnership, ChangeTpmOwnership,
 * ClearTpmOwnership, TakeTpmOwnershipEx, ChangeTpmOwnershipEx, NeedsRestoreKeys. */
static void *platform_manager_ex_vtable[] =
{
	query_interface, add_ref, release,
	not_implemented, not_implemented, not_implemented, not_implemented,
	get_Enabled, get_Activated, get_Owned,
	not_implemented, not_implemented, not_implemented, not_implemented, not_implemented, not_implemented
};

/* ITpmUtil: IsAuthLockOut. */
static void *tpm_util_vtable[] =
{
	query_interface, add_ref, release,
	not_implemented, not_implemented, not_implemented, not_implemented,
	IsAuthLockOut
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **object)
{
	struct object *created;
	HRESULT result;

	if (object == NULL)
		return E_POINTER;
	*object = NULL;
	if (outer != NULL)
		return CLASS_E_NOAGGREGATION;
	created = malloc(sizeof *created);
	if (created == NULL)
		return E_OUTOFMEMORY;
	created->refs = 1;
	if (memcmp(clsid, &CLSID_CPlatformManagerEx, sizeof *clsid) == 0)
	{
		created->vtable = platform_manager_ex_vtable;
		created->iid = &IID_IPlatformManagerEx;
	}
	else if (memcmp(clsid, &CLSID_TpmUtil, sizeof *clsid) == 0)
	{
		created->vtable = tpm_util_vtable;
		created->iid = &IID_ITpmUtil;
	}
	else
	{
		free(created);
		return REGDB_E_CLASSNOTREG;
	}
	result = query_interface(created, iid, object);
	release(created);
	return result;
}
