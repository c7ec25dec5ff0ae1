/*
 * Animates a thrown monster body in two phases, driving position and a scale value from a velocity
 * whose z part changes scale rather than depth. start launches it with a slightly random velocity
 * based on hero running speed. updateTransform then adds gravity each step and writes the result
 * to the body. Exactly collideSeq steps after start, a wall whose top lies within one lane
 * distance above the body and has a TYPE_11111 segment there stops it, and reflectSeq steps after
 * start it bounces back with a random spread while a wall incident fires. With no such wall, its z
 * moves just past the wall layer and it keeps flying.
 */
using System;
using UnityEngine;

namespace logic
{
    public class Thrower
    {
        enum Phase
        {
            not_yet,
            throwing,
            reflecting,
        }
        /// <summary>
        /// applyVelocity clamps the scale to the range 0 to maxScale.
        /// </summary>
        static readonly float maxScale = 10f;
        static readonly Vector3 throwVelocityRate = new Vector3(2.5f, 2f, -2f);
        static readonly float reflectScalingSpeed = 5f;
        /// <summary>
        /// Both counts run from the start step, so reflect follows the collision by one step;
        /// without a collision the phase stays throwing and reflect never happens.
        /// </summary>
        static readonly uint collideSeq = 8;
        static readonly uint reflectSeq = 9;

        Platform _platform;
        Phase _phase;
        uint _startedSeq;
        Vector3 _currentPos;
        float _currentScale;
        Vector3 _velocity;
        Vector3 _lastVelocity;

        public void reset(Platform platform)
        {
            _platform = platform;
            _phase = Phase.not_yet;
        }

        public void start(uint seq, Vector3 pos)
        {
            _phase = Phase.throwing;
            _startedSeq = seq;
            _currentPos = pos;
            _currentScale = 1f;
            _currentPos.z = ZOrder.monster;

            // Example: with rand 0.1 the velocity is 2.6 and 2.1 times hero running speed in x and
            // y, and the scale shrinks at 1.9 per second.
            float rand = 0.1f * _platform.random.Next(-4, 2);
            float sx = throwVelocityRate.x + rand;
            float sy = throwVelocityRate.y + rand;
            _velocity = new Vector3(Common.heroRunningSpeed * sx, Common.heroRunningSpeed * sy, throwVelocityRate.z + rand);
        }

        public void updateTransform(uint seq, phys.Body body)
        {
            if (_phase == Phase.not_yet) return;

            float dt = Common.fixedDeltaTime;
            // While reflecting, the x part of gravity is replaced by a pull of -10 per second
            // squared.
            Vector3 acc = Common.gravity * 1f * dt;

            switch (_phase)
            {
                case Phase.throwing: updateThrowing(seq); break;
                case Phase.reflecting: updateReflecting(seq); acc.x = dt * -10f; break;
            }

            _velocity += acc;
            applyVelocity();

            body.setPos(_currentPos);
            body.setScale(_currentScale);
        }

        void updateThrowing(uint seq)
        {
            if (seq == _startedSeq + collideSeq)
            {
                // The wall datum index below is half this unit position.
                UnitPos throwingUnitPos = (UnitPos)Math.Floor(_currentPos.x / Common.worldUnitWidth);
                for (Floor f = Floor.ONE; (int)f < Common.lanesCount + 2; f++)
                {
                    Wall wall = _platform.getWall(f);
                    float ground = wall.Transform.position.y;

                    if (_currentPos.y < ground && _currentPos.y >= ground - Common.lanesYDistance)
                    {
                        int i = (int)throwingUnitPos / 2;
                        if (i < wall.getLength() && wall.getDatum(i) == Wall.TYPE_11111)
                        {
                            collide();
                            return;
                        }
                    }
                }

                // No wall stopped the body, so it stays in the throwing phase.
                _currentPos.z = ZOrder.wall + 0.1f;
            }
        }

        void updateReflecting(uint seq)
        {
            if (seq == _startedSeq + reflectSeq)
            {
                reflect();
            }
        }

        void collide()
        {
            // The incoming velocity is kept so reflect can build the bounce from it.
            _lastVelocity = _velocity;
            _velocity = Vector3.zero;
            _phase = Phase.reflecting;

            _platform.EffectManager.addEffect("MonsterCollideWallEffect", _currentPos);
        }

        void reflect()
        {
            _platform.IncidentController.callIncidentFuncs(Stage.Incident.MONSTERCOLLIDEWALL, 0); // 벽 뚫기
          
            float rand = 0.1f * _platform.random.Next(-5, 6);
            // The bounce starts from the stored incoming x and y plus a random spread, and the
            // scale now grows at about reflectScalingSpeed per second.
            _velocity = new Vector3(_lastVelocity.x + rand * Common.heroRunningSpeed, _lastVelocity.y + rand * Common.heroRunningSpeed, reflectScalingSpeed + rand);

            _currentPos.z = ZOrder.monster;
        }

        void applyVelocity()
        {
            float dt = Common.fixedDeltaTime;
            // Only x and y move the position; the z part of velocity feeds the scale.
            _currentPos += new Vector3(_velocity.x * dt, _velocity.y * dt, 0f);
            _currentScale += _velocity.z * Common.fixedDeltaTime;

            if (_currentScale < 0f)
            {
                _currentScale = 0f;
            }

            if (_currentScale > maxScale)
            {
                _currentScale = maxScale;
            }
        }
    }
}
