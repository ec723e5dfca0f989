// A stand-in for the Actipro library's ActiproSoftware.ComponentModel namespace (DefaultableBoolean),
// written from this program's callers.
namespace ActiproSoftware.ComponentModel
{
    /// <summary>A three-state boolean: unset (Default), True or False.</summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False,
    }
}
