/*
 * Sprite game objects that place themselves relative to an optional parent, animate through an
 * MEAnimSet2D and draw through a shared SpriteBatch, plus a subclass that adds simple velocity
 * physics. Each Update first derives world position, rotation and scale from the parent's world
 * values, then runs the base component update, then advances the animation and computes the draw
 * origin used by Draw. Children get a higher UpdateOrder than their parent, so the parent's world
 * values are normally fresh when a child reads them. MEObjPhy2D moves the local position before
 * that world pass runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GarsaNor {
	public class MEObj2D : DrawableGameComponent {
		//Member Variables
		private string      name       = "undefined";
		private Vector2     localPos   = Vector2.Zero;
		private MEObj2D     parent     = null;
		private float       localRot   = 0;
		private Vector2     localScale = Vector2.One;
		/// <summary>
		/// Stays NaN until the first BeforeMainUpdate, so a Draw before any Update, or a child
		/// reading a parent that has not updated yet, sees NaN.
		/// </summary>
		private Vector2     worldPos   = new Vector2(float.NaN, float.NaN); //Worldpos is impossible to default so it's initialized to NaN;
		private float       worldRot   = 0;
		private Vector2     worldScale = Vector2.One;
		private MEAnimSet2D animSet    = new MEAnimSet2D();
		private Color       color      = Color.White;
		private Vector2     origin     = Vector2.Zero;
		private Vector2     drawOrigin = Vector2.Zero;
		public  float       Depth      = 0;
		public  SpriteEffects mirror   = SpriteEffects.None;
		public  event EventHandler Disposed;

		//Return Methods
		public string         Name               { get { return name;                } set { name = value;                          } }
		/// <summary>
		/// The order is copied only when Parent is assigned; later changes to the parent's
		/// UpdateOrder are not passed on to this child.
		/// </summary>
		public MEObj2D        Parent             { get { return parent;              } set { parent = value; if (parent != null) {UpdateOrder = parent.UpdateOrder + 1;} else {UpdateOrder = 0;} } }
		public Vector2        LocalPosition      { get { return localPos;            } set { localPos = value;                      } }
		public float          LocalX             { get { return localPos.X;          } set { localPos.X = value;                    } }
		public float          LocalY             { get { return localPos.Y;          } set { localPos.Y = value;                    } }
		public float          LocalRotation      { get { return localRot;            } set { localRot = value;                      } }
		public Vector2        LocalScale         { get { return localScale;          } set { localScale = value;                    } }
		public float          LocalScaleX        { get { return localScale.X;        } set { localScale.X = value;                  } }
		public float          LocalScaleY        { get { return localScale.Y;        } set { localScale.Y = value;                  } }
		public Vector2        WorldPosition      { get { return worldPos;            }                                              }
		public float          WorldX             { get { return worldPos.X;          }                                              }
		public float          WorldY             { get { return worldPos.Y;          }                                              }
		public float          WorldRotation      { get { return worldRot;            }                                              }
		public Vector2        WorldScale         { get { return worldScale;          }                                              }
		public float          WorldScaleX        { get { return worldScale.X;        }                                              }
		public float          WorldScaleY        { get { return worldScale.Y;        }                                              }
		public MEAnimSet2D    AnimationSet       { get { return animSet;             } set { animSet = value;                       } }
		public Rectangle      CurrentDrawRectangle { get { return animSet.CurrentDrawRectangle; }                                    }
		public MEAnimFrame2D  CurrentFrame       { get { return animSet.CurrentFrame; }                                               }
		public int            CurrentFrameIndex  { get { return animSet.CurrentFrameIndex; } set { animSet.CurrentFrameIndex = value; } }
		public Texture2D      CurrentTexture     { get { return animSet.CurrentTexture; }                                             }
		public Color[]        CurrentTextureData { get { return animSet.CurrentTextureData;}                                             }
		public string         CurrentAnimation   { get { return animSet.CurrentAnimation;} set { animSet.CurrentAnimation = value;   } }
		public float          CurrentPlaySpeed   { get { return animSet.playSpeed;} set { animSet.playSpeed =  value;   } }
		public Color          Color              { get { return color;               } set { color = value;                         } }
		/// <summary>
		/// The float is cast to byte, so fractions are dropped, e.g. 127.9 becomes 127.
		/// </summary>
		public float          ColorRed           { get { return color.R;             } set { color.R = (byte)value;                 } }
		public float          ColorGreen         { get { return color.G;             } set { color.G = (byte)value;                 } }
		public float          ColorBlue          { get { return color.B;             } set { color.B = (byte)value;                 } }
		public float          Alpha              { get { return color.A;             } set { color.A = (byte)value;                 } }
		/// <summary>
		/// The mirrored draw origin is only recomputed in AfterMainUpdate, so a new Mirror value
		/// shows from the next Update.
		/// </summary>
		public SpriteEffects  Mirror             { get { return mirror;              } set { mirror = value; Origin = origin;       } }
		public Vector2        Origin             { get { return origin;              } set { origin = value;                        } }
		
		//Constructors
		public MEObj2D(Game game) : base(game) {}

		//Subroutines
		public virtual void BeforeMainUpdate(GameTime gameTime) {
			//Get Parent World Vars
			Vector2 parentPos = Vector2.Zero; float parentRot = 0; Vector2 parentScale = Vector2.One;
			if (parent != null) {
				parentPos   = parent.worldPos;
				parentRot   = parent.worldRot;
				parentScale = parent.worldScale;
			}
			//Apply Parent World Vars to World Vars
			worldPos    = parentPos   + localPos;
			worldRot    = parentRot   + localRot;
			// Component-wise product, e.g. parent (2,2) times local (0.5,1) gives (1,2).
			worldScale  = parentScale * localScale;
		}
		public virtual void AfterMainUpdate(GameTime gameTime) {
			//Update AnimSet
			animSet.Update(gameTime);
			// Mirrors the origin inside the current frame rectangle so the flipped sprite pivots
			// about the mirrored point: with a width of 32, origin (4,10) and FlipHorizontally,
			// drawOrigin becomes (28,10).
			switch (Mirror){
				case SpriteEffects.FlipHorizontally:
					drawOrigin = new Vector2(AnimationSet.CurrentDrawRectangle.Width-origin.X, origin.Y);
					break;
				case SpriteEffects.FlipVertically:
					drawOrigin = new Vector2(origin.X, AnimationSet.CurrentDrawRectangle.Height-origin.Y);
					break;
				case SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically:
					drawOrigin = new Vector2(AnimationSet.CurrentDrawRectangle.Width-origin.X, AnimationSet.CurrentDrawRectangle.Height-origin.Y);
					break;
				default:
					drawOrigin = origin;
					break;
			}
		}
		/// <summary>
		/// The order matters: world values must exist before other components and the base update
		/// use them, and the animation frame must be current before drawOrigin is built from its
		/// rectangle.
		/// </summary>
		public override void Update(GameTime gameTime) {
			BeforeMainUpdate(gameTime);
			base.Update(gameTime);
			AfterMainUpdate(gameTime);
		}
		public override void Draw(GameTime gameTime) {
			//Draw
			SpriteBatch spriteBatch = (SpriteBatch) Game.Services.GetService(typeof(SpriteBatch));
			if ((spriteBatch != null) && (animSet.CurrentTexture != null)) {
				spriteBatch.Draw(animSet.CurrentTexture, WorldPosition, animSet.CurrentDrawRectangle, color, WorldRotation, drawOrigin, WorldScale, Mirror, Depth);
			}
			base.Draw(gameTime);
		}
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// Raised after base disposal, with empty arguments, only when there are subscribers.
			if (Disposed != null) { Disposed(this, EventArgs.Empty); }
		}
	}

	/// <summary>
	/// Keeps a speed vector together with its cached direction (radians from Atan2) and magnitude;
	/// every setter keeps the three in step.
	/// </summary>
	public class MEObjPhy2D : MEObj2D {
		//Member Variables
		private float   totalSpeed;
		private float   gravity;
		private float   direction;
		private float   friction;
		private Vector2 speed       = new Vector2();
		private float   gravAngle   = MEMath.PIo2;
		private Vector2 preLocalPos = Vector2.Zero;
		private Vector2 preWorldPos = Vector2.Zero;

		//Return Methods
		public Vector2 Speed { get{ return speed; } set { speed = value; direction = MEMath.Atan2(speed.Y, speed.X); totalSpeed = speed.Length(); } }
		public float SpeedX { get { return speed.X; } set { speed.X = value; direction = MEMath.Atan2(speed.Y, speed.X); totalSpeed = speed.Length(); } }
		public float SpeedY { get { return speed.Y; } set { speed.Y = value; direction = MEMath.Atan2(speed.Y, speed.X); totalSpeed = speed.Length(); } }
		/// <summary>
		/// Setting the magnitude or direction rebuilds the vector through MEMath.CosSinVec from the
		/// other cached value.
		/// </summary>
		public float TotalSpeed { 
			get {
				return totalSpeed;
			} 
			set {
				totalSpeed = value;
				speed = MEMath.CosSinVec(direction, true, totalSpeed);
			} 
		}
		public float Gravity { get { return gravity; } set { gravity = value; } }
		public float GravAngle { get { return gravAngle; } set { gravAngle = value; } }
		public float Direction { 
			get { 
				return direction; 
			} 
			set {
				direction = value;
				speed = MEMath.CosSinVec(direction, true, totalSpeed);
			}
		}
		public float Friction { get { return friction; } set { friction = value; } }
		public Vector2 PreLocalPos { get { return preLocalPos; } }
		public Vector2 PreWorldPos { get { return preWorldPos; } }
		
		//Constructors
		public MEObjPhy2D(Game game) : base(game) {
		}

		//Subroutines
		public override void BeforeMainUpdate(GameTime gameTime) {
			UpdatePhysics(gameTime);
			base.BeforeMainUpdate(gameTime);
		}
		/// <summary>
		/// Records positions first: preWorldPos is captured before the base class recomputes world
		/// values, so it holds last frame's world position. Movement uses the cached direction and
		/// magnitude, so gravity added this frame moves the object only on the next update.
		/// </summary>
		public virtual void UpdatePhysics(GameTime gameTime) {
			preLocalPos = LocalPosition;
			preWorldPos = WorldPosition;
			ApplySpeed();
			ApplyFriction();
			ApplyGravity();

			// Gravity changes the vector directly, so both cached values are rebuilt from it here;
			// a zero vector gives Atan2(0,0) = 0 as the direction.
			totalSpeed = speed.Length();
			direction = (float)Math.Atan2(speed.Y, speed.X);
		}

		private void ApplySpeed() {
			if (totalSpeed != 0) {
				LocalPosition = LocalPosition+MEMath.CosSinVec(direction, true, totalSpeed);
			}
		}
		/// <summary>
		/// Friction reduces only the magnitude along the current direction. Positive friction stops
		/// at zero, e.g. speed 3 with friction 5 gives -2, which is clamped to 0. Negative friction
		/// adds speed with no limit.
		/// </summary>
		private void ApplyFriction() {
			if (friction != 0) {
				TotalSpeed = TotalSpeed-friction;
				if ((friction > 0) && (TotalSpeed <= 0)) { TotalSpeed = 0; }
			}
		}
		/// <summary>
		/// Adds a vector of length gravity at gravAngle to the speed, changing both direction and
		/// magnitude.
		/// </summary>
		private void ApplyGravity() {
			if (gravity != 0) {
				speed = speed+MEMath.CosSinVec(gravAngle, true, gravity);
			}
		}
	}
}
