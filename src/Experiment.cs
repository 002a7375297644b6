/*
 * Experiment identifiers with explicit values, one drop-off and two payment tests.
 */
using UnityEngine;

public enum Experiment
{
    DROP_OFF = 0,
    PAYMENT_METHOD = 1,
    PAYMENT_BUTTON = 2
}
