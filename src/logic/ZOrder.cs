namespace logic {
	// z depths of bodies: a smaller z is nearer to the viewer.
	public static class ZOrder {
		public static float front_monster = -3f;
		public static float pet = -2f;
		public static float hero = -1f;
		public static float monster = 0f;
		public static float wall = 2f;
	}
}
