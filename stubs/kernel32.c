/* Stand-in for Windows' volume calls (kernel32.dll), so that the program runs under Mono on Linux.
   It holds the six calls that Module1 makes and answers them from a drive table, a text file named
   by the environment variable DRIVE_TABLE: a line a drive, "LETTER TYPE LABEL [open]", TYPE being
   removable or fixed, LABEL one word of UTF-8, and "open" marking a drive whose files are open.
   Strings are UTF-16, a volume's handle is its letter and INVALID_HANDLE_VALUE is -1, as on Windows.
   Build: gcc -shared -fPIC -o libkernel32.so kernel32.c */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;
typedef void *HANDLE;

#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)
#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_REMOVABLE 2
#define DRIVE_FIXED 3
#define FSCTL_LOCK_VOLUME 0x00090018
#define FSCTL_DISMOUNT_VOLUME 0x00090020
#define IOCTL_STORAGE_MEDIA_REMOVAL 0x002D4804
#define IOCTL_STORAGE_EJECT_MEDIA 0x002D4808

struct drive { char letter; char type[16]; char label[64]; char mark[8]; char line[256]; };

/* Reads the table into d (26 drives at most); returns how many drives it holds. */
static int read_table(struct drive *d)
{
	const char *path = getenv("DRIVE_TABLE");
	FILE *f = path ? fopen(path, "r") : NULL;
	int n = 0;
	if (!f)
		return 0;
	while (n < 26 && fgets(d[n].line, sizeof d[n].line, f)) {
		d[n].mark[0] = 0;
		if (sscanf(d[n].line, " %c %15s %63s %7s", &d[n].letter, d[n].type, d[n].label, d[n].mark) >= 3)
			n++;
	}
	fclose(f);
	return n;
}

static struct drive *find_drive(struct drive *d, int n, intptr_t letter)
{
	for (int i = 0; i < n; i++)
		if (d[i].letter == letter)
			return &d[i];
	return NULL;
}

uint32_t GetLogicalDrives(void)
{
	struct drive d[26];
	int n = read_table(d);
	uint32_t mask = 0;
	for (int i = 0; i < n; i++)
		mask |= 1u << (d[i].letter - 'A');
	return mask;
}

uint32_t GetDriveTypeW(const WCHAR *root)
{
	struct drive d[26];
	struct drive *drive = find_drive(d, read_table(d), root[0]);
	if (!drive)
		return DRIVE_NO_ROOT_DIR;
	return strcmp(drive->type, "removable") == 0 ? DRIVE_REMOVABLE : DRIVE_FIXED;
}

/* Gives the volume label only; the caller asks for nothing else. */
int32_t GetVolumeInformationW(const WCHAR *root, WCHAR *name, uint32_t name_size, uint32_t *serial,
	uint32_t *max_component, uint32_t *flags, WCHAR *fs_name, uint32_t fs_name_size)
{
	struct drive d[26];
	struct drive *drive = find_drive(d, read_table(d), root[0]);
	WCHAR label[64];
	uint32_t n = 0;
	if (!drive)
		return 0;
	for (const unsigned char *s = (const unsigned char *)drive->label; *s; n++) {
		if (*s >= 0xE0 && s[1] && s[2]) {
			label[n] = (*s & 0x0F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F);
			s += 3;
		} else if (*s >= 0xC0 && s[1]) {
			label[n] = (*s & 0x1F) << 6 | (s[1] & 0x3F);
			s += 2;
		} else {
			label[n] = *s++;
		}
	}
	if (n >= name_size)
		return 0;
	label[n] = 0;
	memcpy(name, label, (n + 1) * sizeof(WCHAR));
	return 1;
}

/* Opens \\.\X: for a drive of the table. */
HANDLE CreateFileW(const WCHAR *file_name, uint32_t access, uint32_t share, void *security,
	uint32_t disposition, uint32_t flags, HANDLE template_file)
{
	static const WCHAR prefix[] = {'\\', '\\', '.', '\\'};
	struct drive d[26];
	if (memcmp(file_name, prefix, sizeof prefix) != 0 || file_name[5] != ':' || file_name[6] != 0
		|| !find_drive(d, read_table(d), file_name[4]))
		return INVALID_HANDLE_VALUE;
	return (HANDLE)(intptr_t)file_name[4];
}

/* The lock fails on a drive marked open; the eject takes the drive's line out of the table. */
int32_t DeviceIoControl(HANDLE device, uint32_t code, void *in, uint32_t in_size, void *out,
	uint32_t out_size, uint32_t *returned, void *overlapped)
{
	struct drive d[26];
	int n = read_table(d);
	struct drive *drive = find_drive(d, n, (intptr_t)device);
	FILE *f;
	if (returned)
		*returned = 0;
	if (!drive)
		return 0;
	switch (code) {
	case FSCTL_LOCK_VOLUME:
		return strcmp(drive->mark, "open") != 0;
	case FSCTL_DISMOUNT_VOLUME:
		return 1;
	case IOCTL_STORAGE_MEDIA_REMOVAL:
		return in != NULL && in_size >= 1;
	case IOCTL_STORAGE_EJECT_MEDIA:
		f = fopen(getenv("DRIVE_TABLE"), "w");
		if (!f)
			return 0;
		for (int i = 0; i < n; i++)
			if (&d[i] != drive)
				fputs(d[i].line, f);
		return fclose(f) == 0;
	}
	return 0;
}

int32_t CloseHandle(HANDLE handle)
{
	return (intptr_t)handle >= 'A' && (intptr_t)handle <= 'Z';
}
