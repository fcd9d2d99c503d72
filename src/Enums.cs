/*
 * Wizard enums for actions, button sets, component states and process return codes; only Button is
 * [Flags], so its values combine, as in Back | Next.
 */
using System;

namespace WELLERIX.AppSuite
	{

	public enum Action : byte
		{
		None	= 0,
		Inst	= 1,
		Upgr	= 2,
		Cnfg	= 4,
		Remv	= 8,
		}

	[Flags]
	public enum Button : byte
		{
		None	= 0,
		Back	= 1,
		Next	= 2,
		Perf	= 4,
		Cncl	= 8,
		Quit	= 16,
		}

	public enum EnState : byte
		{
		Skipped	= 0,
		Running	= 1,
		Success	= 2,
		Removed	= 4,
		Warning	= 8,
		Failure	= 16,
		Missed	= 32,
		}

	public enum RetCode : int
		{
		RetSuccess	= 0,
		AdmnAccess	= -1,
		MachineCfg	= -2,
		RegistryOp	= -3,
		ConfigFile	= -4,
		Component	= -6,
		InstallErr	= -10,
		}
}
