/*
 * Adds to the two-button dialog values a settable callback that is given a SavingObjectScrollView.
 */
using UnityEngine;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


public interface ICommonDialogScrollviewDoubleButtonParam : ICommonDialogDoubleButtonParam, IDialogParam
{
	Action< SavingObjectScrollView > init { get; set; }
}
