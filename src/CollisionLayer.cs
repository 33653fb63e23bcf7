// Token: 0x02001AF4 RID: 6900
public enum CollisionLayer
{
	// Token: 0x0400A470 RID: 42096
	PlayerHitBox,
	// Token: 0x0400A471 RID: 42097
	PlayerCollider,
	// Token: 0x0400A472 RID: 42098
	EnemyHitBox,
	// Token: 0x0400A473 RID: 42099
	EnemyCollider,
	// Token: 0x0400A474 RID: 42100
	Projectile,
	// Token: 0x0400A475 RID: 42101
	LowObstacle,
	// Token: 0x0400A476 RID: 42102
	HighObstacle,
	// Token: 0x0400A477 RID: 42103
	Pickup,
	// Token: 0x0400A478 RID: 42104
	BulletBlocker,
	// Token: 0x0400A479 RID: 42105
	EnemyBlocker,
	// Token: 0x0400A47A RID: 42106
	PlayerBlocker,
	// Token: 0x0400A47B RID: 42107
	MovingPlatform,
	// Token: 0x0400A47C RID: 42108
	BulletBreakable,
	// Token: 0x0400A47D RID: 42109
	BeamBlocker,
	// Token: 0x0400A47E RID: 42110
	TileBlocker,
	// Token: 0x0400A47F RID: 42111
	EnemyBulletBlocker,
	// Token: 0x0400A480 RID: 42112
	Trap
}
