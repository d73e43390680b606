/*
 * Gives each entity kind a fixed integer code. The values are set explicitly and out of order, so
 * reordering the members changes no code, and a new member needs its own number.
 */
using UnityEngine;

internal enum ENTITY_TYPE{
    ENTITY_TYPE_CARD             = 11,
    ENTITY_TYPE_TREASURE         =  3,
    ENTITY_TYPE_GASHAPON_TICKET  = 31,
    ENTITY_TYPE_RAID_GASHAPON_TICKET = 32,
	ENTITY_TYPE_GVG_GASHAPON_TICKET  = 33,
    ENTITY_TYPE_BUILDUPMATERIAL  = 12,
    ENTITY_TYPE_TACTICS          =  4,
    ENTITY_TYPE_HC               = 1000,
    ENTITY_TYPE_EVENT_ITEM       =   51,
    ENTITY_TYPE_EVENT_POINT      =   52,
    ENTITY_TYPE_POINT            =  2,
    ENTITY_TYPE_HEALING          =  1101,
};
