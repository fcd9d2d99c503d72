/* Stand-in program of the SELBEBEX service: runs until it is stopped. Built by build.sh as a native
   program named SELBEBEX, so that its process goes by that name, as the service's program does on
   Windows. */
#include <unistd.h>

int main (void)
{
	for (;;)
		pause ();
}
