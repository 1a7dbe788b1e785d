/*
 * Lists the two input styles: arrow controls and swiping.
 */
using UnityEngine;
using GameMessages;


public enum SwiperInputType	
{
	Arrow,
	Swiper,
}
